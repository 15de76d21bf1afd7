/*
 * Renders the user list page as an HTML table. It counts conversations and messages per key (the
 * protocol's first character, a colon and the user id) across every conversation. It joins those
 * counts onto the presence records the user's ACL filter lets through and sorts them with a
 * chained comparator picked by the sort parameter. It then writes at most one row per presence.
 * Column headers link back to this page with a sort column and either a flipped or a reset order.
 */
using System;
using System.Text;
using System.Collections;

namespace dorsalin.httpd.ui
{
public class UserinfoPage : BasePage
{
    public override void processRequest(dorsalin.db.IMArchiveDB db,
                                        string uri, string request,
                                        string user, Hashtable param,
                                        StringBuilder buf)
    {
        db.getDB().setLocalEncoding(true);
        new dorsalin.framework.ConfigurationMap(param); 

        // sort defaults to "connected". order comes from the request when present; otherwise it is
        // a per-column default that is true only for protocol.
        string sort  = (string)param["sort"];
        string sInit = (string)param["order"];
        if (sort == null) sort = "connected";
    
        bool order = false;
        if (sInit == null)
        {
            if (sort.Equals("connected")) order = false;
            if (sort.Equals("protocol"))  order = true;
            if (sort.Equals("endTime"))   order = false;
            if (sort.Equals("msgs"))      order = false;
            if (sort.Equals("conv"))      order = false;
        }
        else
            order = dorsalin.util.TypeConv.toBoolean(sInit);

        // Keys have the same form AccountID.getKey builds, and getLoggedInAndPresenseInfo builds
        // them the same way for lookup.
        Hashtable        cnvi    = getConvMsgInfo(db.getConversations());
        LoggedInAndPresenceInfo[]  lap = getLoggedInAndPresenseInfo(aclFilter(user, db.getPresences()), cnvi, sort, order);
        Array.Sort(lap, getComparator(sort, order));

        dorsalin.util.TimeOffset to = (dorsalin.util.TimeOffset)dorsalin.framework.ComponentRegistry.get("time-offset");
        bool liteMode = dorsalin.util.Helper.toBoolean((string)param["lklite"]);

        dorsalin.db.DBFeatureConfig presenceConfig=(dorsalin.db.DBFeatureConfig)dorsalin.framework.ComponentRegistry.get("presence-config");
        dorsalin.db.DBFeatureConfig socialNwConfig=(dorsalin.db.DBFeatureConfig)dorsalin.framework.ComponentRegistry.get("socialnetwork-config");
        dorsalin.proxy.archive.MsgArchive archive=dorsalin.proxy.LookupCapability.cArchive();

        buf.Append("<font class=\"heading\">User Information</font>");
        buf.Append("<table cellpadding=\"0\" cellspacing=\"0\">");
        // The count uses the full sorted array, so it still shows every known user when lite mode
        // drops the rows below.
        buf.Append("<tr><td>Known Users&nbsp;&nbsp;</td><td>:</td><td>"+lap.Length+"</td></tr>");
        buf.Append("</table>");
        buf.Append("<hr>");

        buf.Append("<table border=\"1\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
        buf.Append("<tr bgcolor=\"#eeeeee\">");

                    uri = getURIParam("connected", sort, order);
        string  sortImg = getSortOrderImg("connected", sort, order);
        buf.Append("<td  width=\"9%\""         + "><a href=\"" + uri + "\">&nbsp;Present"       + sortImg + "</a></td>");

        uri = getURIParam("protocol",  sort, order);
        sortImg = getSortOrderImg("protocol",  sort, order);
        buf.Append("<td  width=\"3%\""         + "><a href=\"" + uri + "\">&nbsp;IM"            + sortImg + "</a></td>");

        uri = getURIParam("buddy",     sort, order);
        sortImg = getSortOrderImg("buddy",     sort, order);
        buf.Append("<td width=\"43%\""         + "><a href=\"" + uri + "\">&nbsp;User"          + sortImg + "</a></td>");

        uri = getURIParam("endTime",   sort, order);
        sortImg = getSortOrderImg("endTime",   sort, order);
        buf.Append("<td width=\"25%\""         + "><a href=\"" + uri + "\">&nbsp;Last Known"    + sortImg + "</a></td>");

        uri = getURIParam("conv",      sort, order);
        sortImg = getSortOrderImg("conv",      sort, order);
        buf.Append("<td width=\"10%\""         + "><a href=\"" + uri + "\">&nbsp;Conversations" + sortImg + "</a></td>");

        uri = getURIParam("msgs",      sort, order);
        sortImg = getSortOrderImg("msgs",      sort, order);
        buf.Append("<td width=\"10%\""         + "><a href=\"" + uri + "\">&nbsp;Messages"      + sortImg + "</a></td>");
        buf.Append("</tr>");

        string fmt = "MMM d, h:mm tt yyyy";
        
        // Lite mode keeps the heading, count and column headers but writes no rows.
        if (liteMode) lap = new LoggedInAndPresenceInfo[0];
        for (int i=0; i < lap.Length; i++)
        {
            LoggedInAndPresenceInfo info = lap[i];
            // A presence that is neither connected nor in any conversation is shown only when the
            // presence or social network feature is enabled.
            if (info.connected || (info.conv != 0) || presenceConfig.isEnabled() || socialNwConfig.isEnabled())
            {
                string indicator = "/webui/" + (info.connected ? "green" : "yellow") + "_dot_10x10.gif";
                buf.Append("<tr>");
                buf.Append("<td align=\"center\"><img src=\"" + indicator   +"\" border=\"0\"></td>");
                buf.Append("<td><img src=\"/webui/" +info.protocol+ ".gif\" border=\"0\"></td>");
                // The display name is HTML-encoded before it becomes the link text.
                buf.Append("<td><a href=\"/?tpl=userpresence&id=" +info.id+ "\">" + System.Net.WebUtility.HtmlEncode(archive.getIDAndFriendlyName(info.protocol, info.buddy, false, true)) +"</a></td>");
                buf.Append("<td>" + dorsalin.util.Helper.getFormattedDate(fmt, to.getDate(info.endTime)) +"</td>");
                // When the message count is zero, both the conversation and message cells are left
                // blank, even if conversations exist.
                if (info.msgs > 0)
                {
                    buf.Append("<td>" +info.conv+"</td>");
                    buf.Append("<td>" +info.msgs+"</td>");
                }
                else
                {
                    buf.Append("<td>&nbsp;</td>");
                    buf.Append("<td>&nbsp;</td>");
                }
                buf.Append("</tr>");
            }
        }
        buf.Append("</table>");
    }

    /// <summary>
    /// Each map value is {conversation count, secure message total, message total}. The first
    /// conversation for a key creates the array with count 1.
    /// </summary>
    private void addConvCounters(Hashtable map, string key, dorsalin.db.DBConversation conv)
    {
        int[] val = (int[])map[key];
        if (val == null)
            map[key] = val = new int[]{1, conv.getSecureMessageCount(), conv.getMessageCount()};
        else
        {
            val[0]++;
            val[1] += conv.getSecureMessageCount();
            val[2] += conv.getMessageCount();
        }
    }

    private Hashtable getConvMsgInfo(dorsalin.db.DBConversation[] conv)
    {
        Hashtable map = new Hashtable();
        for (int i=0; i < conv.Length; i++)
        {
            string from = conv[i].getFrom();
            string to   = conv[i].getTo();
            char proto  = conv[i].getProtocol()[0];
            // Each conversation counts for both participants. A conversation from a to b adds one
            // to the totals of a and of b, and one whose from equals its to adds twice to the same
            // key.
            addConvCounters(map, proto+":"+from, conv[i]);
            addConvCounters(map, proto+":"+to,   conv[i]);
        }
        return map;
    }

    private LoggedInAndPresenceInfo[] getLoggedInAndPresenseInfo(dorsalin.db.DBPresence[] p, Hashtable convInfoMap, string sort, bool order)
    {
        LoggedInAndPresenceInfo[] pli = new LoggedInAndPresenceInfo[p.Length];
        for (int i = 0; i < pli.Length; i++)
        {
            string key  = p[i].getProtocol()[0]+":"+p[i].getBuddy();
            int[]  convInfo = (int[])convInfoMap[key];
            // Users with no conversations get zero counts.
            if (convInfo == null) convInfo = new int[]{0, 0, 0};

            pli[i] = new LoggedInAndPresenceInfo(p[i], convInfo[0], convInfo[1], convInfo[2]);
        }

        return pli;
    }

    /// <summary>
    /// The chosen column decides first and further fields break ties. connected falls back to msgs
    /// and then endTime; protocol falls back to connected and then buddy ascending; conv falls back
    /// to msgs. Any other column sorts on itself alone.
    /// </summary>
    private dorsalin.util.ChainedComparator getComparator(string sort, bool order)
    {
        dorsalin.util.ChainedComparator comp = new LoggedInAndPresenceComparator(); 
        if (sort.Equals("connected")) {
           comp.add("connected", order).add("msgs",    order).add("endTime", order); 
        } else if (sort.Equals("protocol")) {
           comp.add("protocol",  order).add("connected", order).add("buddy", true); 
        } else if (sort.Equals("conv")) {
           comp.add("conv",      order).add("msgs",    order);
        } else {
           comp.add(sort,        order);
        }
        return comp;
    } 

    /// <summary>
    /// The link for the current sort column reverses its order. For any other column, the order is
    /// reset based on the column the page is currently sorted by: true when sorted by connected,
    /// protocol or buddy, false when sorted by endTime, unchanged otherwise. For example, a page
    /// sorted by endTime with order true gives the Messages link order=false.
    /// </summary>
    private string getURIParam(string curr, string sort, bool order)
    {
        if (curr.Equals(sort))
            order = !order;
        else
        {
            if (sort.Equals("connected")) order = true;
            if (sort.Equals("protocol"))  order = true;
            if (sort.Equals("endTime"))   order = false;
            if (sort.Equals("buddy"))     order = true;
        }

        // String concatenation writes the bool as "True" or "False".
        return "?tpl=userinfo&sort=" +curr+ "&order=" +order;
    }

    private string getSortOrderImg(string curr, string sort, bool order)
    {
        // Only the active sort column gets an arrow: asc.gif for true, desc.gif for false.
        if (!curr.Equals(sort)) return "";
        return "&nbsp;<img src=\"" +(order ? "/webui/asc.gif" : "/webui/desc.gif")+ "\" border=0>";
    }
   
}
}
