using System;
using System.Collections;
using System.Text;

using dorsalin.db;
using dorsalin.util;
using dorsalin.framework;
using Lucene.Net.Search;
using Lucene.Net.Index;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;
using dorsalin.search;
using dorsalin.sql;

namespace dorsalin.httpd.ui
{
public class SearchresultPage : BasePage
{
    public override void processRequest(
		IMArchiveDB db, // database api
		string uri, // request uri
		string request, // request line
		string user, // login user
		Hashtable param, // request params
		StringBuilder buf) {
		db.getDB().setLocalEncoding(true);
        ConfigurationMap cm = new ConfigurationMap(param);
        
        string sort_order = (string) param["sort"];
        if( sort_order == null ) {
            sort_order = "score";
        }
        bool sort = TypeConv.toBoolean((string)param["order"]);
        
        string query = (string) param["query"];
        if( query != null ) {
            query = query.Trim().ToLower();
        }
        string protocol = (string) param["protocol"];
        
        int sday = TypeConv.toInt( (string) param["fd"] );
        int smon = TypeConv.toInt( (string) param["fm"] );
        int syear = TypeConv.toInt( (string) param["fy"] );
        int eday = TypeConv.toInt( (string) param["td"] );
        int emon = TypeConv.toInt( (string) param["tm"] );
        int eyear = TypeConv.toInt( (string) param["ty"] );
        
        eday++;
        sday++;
        emon++;
        
        smon++;
        
        DateTime endDate = getDate(eyear,emon,eday);
        DateTime startDate = getDate(syear,smon,sday); 
        
        // check participant
        string participant = (string) param["participant"];
        if( participant != null ) {
            participant = participant.Trim().ToLower();
        }
        if( participant == null || participant.Length == 0 ) {
            participant = "*";
        }
        else {
            participant = "*" + participant + "*";
        }
        // combine participant and query
        BooleanQuery bQuery = new BooleanQuery();
		if(query != null && query.Length > 0 ) {
            PhraseQuery pq = new PhraseQuery();
            pq.SetSlop( 3 );
            pq.Add( new Term("msg",query) );
	        bQuery.Add(pq, true, false);
	    }
	    if( ! protocol.Equals("all") ) {
	           bQuery.Add( new TermQuery(new Term("proto",protocol)), true, false );
	    }
	    
        // add participant
	    bQuery.Add( new WildcardQuery( new Term("participant",participant) ), true, false);
        
        DateFilter df = new DateFilter("time",startDate,endDate);

        TimeOffset ts =
                (TimeOffset)
                ComponentRegistry.get("time-offset");
		
            Indexer indexer = (Indexer) ComponentRegistry.get("indexer");
            
            // call search
            SingleSearchResult [] ssr = null;
            if( "admin".Equals( user ) ) {
                ssr = indexer.search( db, null, bQuery,df );
            }
            else
            {
                DBFeatureConfig dbLogin = LookupCapability.cArchive().getLoginAcctACL( user );
                if( dbLogin != null ) {
                    ssr = indexer.search( db, dbLogin, bQuery,df );
                }
                else {
                    ssr = new SingleSearchResult[0];
                }
            }

            // do some post sorting
            Array.Sort(ssr, (IComparer) getComparator(sort_order,sort));
            
            // output
            string img = "";
            string uristr = "";
            int size = ssr.Length;
            
            string prefixStr = getSortPrefixRequest(param);
            
            bool isLKLite = Helper.toBoolean((string)param["lklite"]);
            MsgArchive ma = LookupCapability.cArchive();
            
		buf.Append("<font class=\"heading\">Search Results (&nbsp;");
		buf.Append(TypeConv.toString(size));
		buf.Append("&nbsp;)</font></a>");
        buf.Append("<hr>");
            buf.Append("<table border=\"1\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");
            buf.Append("<tr bgcolor=\"#eeeeee\">");
                uristr = prefixStr + getURIParam("protocol",sort_order,sort);
                img = getSortOrderImg("protocol",sort_order,sort);
                buf.Append("<td  width=\"5%\"><a href=\"");
                buf.Append(TypeConv.toString(uristr));
                buf.Append("\">&nbsp;IM");
                buf.Append(TypeConv.toString(img));
                buf.Append("</a></td>");
                
                uristr = prefixStr + getURIParam("score",sort_order,sort);
                img = getSortOrderImg("score",sort_order,sort);
                buf.Append("<td  width=\"7%\"><a href=\"");
                buf.Append(TypeConv.toString(uristr));
                buf.Append("\">&nbsp;Score");
                buf.Append(TypeConv.toString(img));
                buf.Append("</a></td>");
                
                uristr = prefixStr + getURIParam("participant",sort_order,sort);
                img = getSortOrderImg("participant",sort_order,sort);
                buf.Append("<td width=\"22%\"><a href=\"");
                buf.Append(TypeConv.toString(uristr));
                buf.Append("\">&nbsp;Participants");
                buf.Append(TypeConv.toString(img));
                buf.Append("</a></td>");
                
                uristr = prefixStr + getURIParam("date",sort_order,sort);
                img = getSortOrderImg("date",sort_order,sort);
                buf.Append("<td width=\"17%\"><a href=\"");
                buf.Append(TypeConv.toString(uristr));
                buf.Append("\">&nbsp;Date");
                buf.Append(TypeConv.toString(img));
                buf.Append("</a></td>");
                
                uristr = prefixStr + getURIParam("message",sort_order,sort);
                img = getSortOrderImg("message",sort_order,sort);
                buf.Append("<td width=\"49%\"><a href=\"");
                buf.Append(TypeConv.toString(uristr));
                buf.Append("\">&nbsp;Message");
                buf.Append(TypeConv.toString(img));
                buf.Append("</a></td>");
            buf.Append("</tr>");
            if( isLKLite ) {
                size = 0;
            }
            for(int i = 0;i < size;i++)
            {
                SingleSearchResult cr = ssr[i];
                
                string link = "/?tpl=conversation&id=" +
                    cr.getConversationID()+"#"+cr.getMessageID();
                string strMsg = cr.getMessage();
                buf.Append("<tr>");
                buf.Append("<td><img src=\"/webui/");
                buf.Append(TypeConv.toString(cr.getProtocol()));
                buf.Append(".gif\" border=\"0\"></td>");
                buf.Append("<td><a href=\"");
                buf.Append(TypeConv.toString(link));
                buf.Append("\">");
                buf.Append(TypeConv.toString(cr.getScore()));
                buf.Append("</a></td>");
                
                buf.Append("<td><a href=\"");
                buf.Append(TypeConv.toString(link));
                buf.Append("\">");
                    buf.Append(htmlEncode(TypeConv.toString(
                        ma.getIDAndFriendlyName(cr.getProtocol(),cr.getFrom(),false,false) + ", " +
                        ma.getIDAndFriendlyName(cr.getProtocol(),cr.getTo(),false,false)
                        )));
                buf.Append("</a></td>");
                
                buf.Append("<td>");
                buf.Append(TypeConv.toString(cr.getDisplayDate()));
                buf.Append("</td>");
                
                buf.Append("<td>");
                buf.Append(htmlEncode(TypeConv.toString(strMsg)));
                buf.Append("</td>");
                
                buf.Append("</tr>");
            }
            buf.Append("</table>");
        }
    // methods
    private DateTime getDate(int yy,int mm, int dd )
    {
        try {
            return new DateTime( yy, mm, dd );
        }
        catch(Exception) {
        }
        return getCurrentDate();
    }
    private DateTime getCurrentDate()
    {
        DateTime dt = DateTime.Now;
        return dt;
    }
    private static string htmlEncode(string s)
    {
        if( s == null ) {
            return "";
        }
        StringBuilder sb = new StringBuilder(s.Length);
        foreach( char c in s ) {
            switch( c ) {
                case '<': sb.Append("&lt;"); break;
                case '>': sb.Append("&gt;"); break;
                case '&': sb.Append("&amp;"); break;
                case '"': sb.Append("&quot;"); break;
                case '\'': sb.Append("&#39;"); break;
                default: sb.Append(c); break;
            }
        }
        return sb.ToString();
    }
    private ChainedComparator getComparator(string sort, bool order) {
        ChainedComparator cc = new SingleSearchResultComparator();
        if(sort.Equals("score")) {
            cc.add("score",order).add("date", false);
        }
        else if(sort.Equals("protocol")) {
            cc.add("protocol",order).add("score", false).add("date", false);
        }
        else if(sort.Equals("participant")) {
            cc.add("from",order).add("to",order).add("score", false).add("date", false);
        }
        else if(sort.Equals("date")) {
            cc.add("date",order).add("score", false);
        }
        else if(sort.Equals("message")) {
            cc.add("message",order).add("score", false).add("date", false);
        }
        else {
            cc.add("score",false).add("date", false);
        }
        
        return cc;
    }
    private string getSortPrefixRequest(Hashtable map) {
        StringBuilder sb = new StringBuilder();
        
        bool isFirst = true;
        string [] keys =  new string [] {
            "tpl",
            "query",
            "protocol",
            "participant",
            "fy",
            "fm",
            "fd",
            "ty",
            "tm",
            "td"
        };
        string sval;
        foreach( string key in keys ) {
            sval = (string) map[key];
            if( sval != null ) {
                sval = Helper.urlParamEncode(sval);
                sb.Append( isFirst ? "?" : "&" );
                sb.Append( key ); sb.Append("=");
                sb.Append( sval );
                
                isFirst = false;
            }
            else {
                continue;
            }
        }
        sb.Append( isFirst ? "?" : "&" );
        return sb.ToString();
    }
    private string getURIParam(string curr, string sort, bool order) {
        if(curr.Equals(sort)) {
            order = ! order;
        }
        else {
            if(sort.Equals("score")) {
                order = false;
            }
            else if(sort.Equals("protocol")) {
                order = true;
            }
            else if(sort.Equals("participant")) {
                order = true;
            }
            else if(sort.Equals("date")) {
                order = false;
            }
            else if(sort.Equals("message")) {
                order = true;
            }
        }
        return "sort=" + curr + "&order=" + order;
    }
    private string getSortOrderImg(string curr, string sort, bool order){
        if(! curr.Equals(sort)) {
            return "";
        }
        return "&nbsp;<img src=\""+
                    (order?"/webui/asc.gif":"/webui/desc.gif")+
                    "\" border=0>";
    }
}
}
