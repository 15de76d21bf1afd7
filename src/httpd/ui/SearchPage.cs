using System;
using System.Collections;
using System.Text;

using dorsalin.db;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.sql;

namespace dorsalin.httpd.ui
{
public class SearchPage : BasePage
{
	private static string [] MONTH = {
		"January",
		"February",
		"March",
		"April",
		"May",
		"June",
		"July",
		"August",
		"September",
		"October",
		"November",
		"December"
	};
	private static string [] DAY = {
		"1st",
		"2nd",
		"3rd",
		"4th",
		"5th",
		"6th",
		"7th",
		"8th",
		"9th",
		"10th",
		"11th",
		"12th",
		"13th",
		"14th",
		"15th",
		"16th",
		"17th",
		"18th",
		"19th",
		"20th",
		"21th",
		"22nd",
		"23rd",
		"24th",
		"25th",
		"26th",
		"27th",
		"28th",
		"29th",
		"30th",
		"31st"
	};
	
    public override void processRequest(
		IMArchiveDB db, // database api
		string uri, // request uri
		string request, // request line
		string user, // login user
		Hashtable param, // request params
		StringBuilder buf) {
		db.getDB().setLocalEncoding(true);
        ConfigurationMap cm = new ConfigurationMap(param);
        int yy = 0;
        int mm = 0;
        int dd = 0;
        DateTime cdate = DateTime.Now.AddDays(1);
        yy = cdate.Year;
        mm = cdate.Month - 1;
        dd = cdate.Day - 1;
 
		buf.Append("<font class=\"heading\">Search Messages</font>");
		buf.Append("<br>");
        if( "admin".Equals(user) ) {
            buf.Append("<br>");
            buf.Append("<table><tr><td>");
            buf.Append(
                TypeConv.toString(
                    htmlbtn( "Reindex","/reindex" )
                )
            );
            buf.Append("</td></tr></table>");
        }

        buf.Append("<hr>");
        
		buf.Append("<form action=\"/\">");
		buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"searchresult\">");
		buf.Append("<table cellpadding=1 cellspacing=1>");
		buf.Append("<tr><td>Search for</td><td>&nbsp;:&nbsp;</td><td><input size=40 type=\"text\" name=\"query\" value=\"\"></td></tr>");
		buf.Append("<tr><td>Protocol</td><td>&nbsp;:&nbsp;</td><td>");
        call( db, "protocolselect", request, user, param, buf );
		buf.Append("</td>");
        buf.Append("</tr>");
		buf.Append("<tr><td>Participant userid contains</td><td>&nbsp;:&nbsp;</td><td><input size=40 type=\"text\" name=\"participant\" value=\"\"></td></tr>");

		buf.Append("<tr><td>From Date</td><td>&nbsp;:&nbsp;</td>");
        buf.Append("<td>");
        buf.Append("<table><tr>");
                buf.Append("<td>");
                buf.Append("<select name=\"fd\">");
                for(int i = 0;i < DAY.Length ; i++) {
                    buf.Append("<option value=\"");
                    buf.Append(TypeConv.toString(i));
                    buf.Append("\">");
                    buf.Append(TypeConv.toString(DAY[i]));
                    buf.Append("</option>");
                }
                buf.Append("</select>");
                buf.Append("</td>");
                buf.Append("<td><i>day of</i></td>");
                buf.Append("<td>");
                buf.Append("<select name=\"fm\">");
                for(int i = 0;i < MONTH.Length ; i++) {
                    buf.Append("<option value=\"");
                    buf.Append(TypeConv.toString(i));
                    buf.Append("\">");
                    buf.Append(TypeConv.toString(MONTH[i]));
                    buf.Append("</option>");
                }
                buf.Append("</select>");
                buf.Append("</td>");
                buf.Append("<td><i>, Year</i></td>");
                buf.Append("<td><input size=5 type=\"text\" name=\"fy\" value=\"2000\"></td>");
        buf.Append("</tr></table>");
    	buf.Append("</td></tr>");
        
		buf.Append("<tr><td>To Date</td><td>&nbsp;:&nbsp;</td>");
        buf.Append("<td>");
        buf.Append("<table><tr>");
                buf.Append("<td>");
                buf.Append("<select name=\"td\">");
                for(int i = 0;i < DAY.Length ; i++) {
                    buf.Append("<option value=\"");
                    buf.Append(TypeConv.toString(i));
                    buf.Append("\"");
                    buf.Append(TypeConv.toString((dd==i)?"selected":""));
                    buf.Append(">");
                    buf.Append(TypeConv.toString(DAY[i]));
                    buf.Append("</option>");
                }
                buf.Append("</select>");
                buf.Append("</td>");
                buf.Append("<td><i>day of</i></td>");
                buf.Append("<td>");
                buf.Append("<select name=\"tm\">");
                for(int i = 0;i < MONTH.Length ; i++) {
                    buf.Append("<option value=\"");
                    buf.Append(TypeConv.toString(i));
                    buf.Append("\"");
                    buf.Append(TypeConv.toString((mm==i)?"selected":""));
                    buf.Append(">");
                    buf.Append(TypeConv.toString(MONTH[i]));
                    buf.Append("</option>");
                }
                buf.Append("</select>");
                buf.Append("</td>");
                buf.Append("<td><i>, Year</i></td>");
                buf.Append("<td><input size=5 type=\"text\" name=\"ty\" value=\"");
                buf.Append(TypeConv.toString(yy));
                buf.Append("\"></td>");
        buf.Append("</tr></table>");
    	buf.Append("</td></tr>");
        
        buf.Append("<!--");
        buf.Append("<tr><td>Sort Results by</td><td>&nbsp;:&nbsp;</td>");
        buf.Append("<td>");
                buf.Append("<select name=\"sort\">");
                buf.Append("<option value=\"score\">Relevance</option>");
                buf.Append("<option value=\"date\">Date</option>");
        buf.Append("</td>");
        buf.Append("</tr>");
        buf.Append("-->");
        
        buf.Append("<tr><td colspan=\"3\">&nbsp;</td></tr>");
		buf.Append("<tr><td colspan=\"3\"><center><input type=\"submit\" value=\"Search\">&nbsp;&nbsp;<input type=\"reset\"></center></td></tr>");
		buf.Append("</table>");
		buf.Append("</form>");
	}
    private string htmlbtn( string text, string link ) {
        StringBuilder buf = new StringBuilder();
        buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
        buf.Append("<tr>");
        buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
        buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            buf.Append("<a href=" + link + " class=\"button_link\">" + text + "</a>");
        buf.Append("&#160;</td>");
            buf.Append(
                "<td width=\"5\" height=\"20\">"+
                "<img src=\"./webui/button_right_side_5x20.gif\">"+
                "</td>"
            );
        buf.Append("<td width=\"5\" height=\"20\">"+
            "<img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
        buf.Append("</tr>");
        buf.Append("</table>");
        return buf.ToString();
    }
    private string removebtn( string text, string link ) {
        StringBuilder buf = new StringBuilder();
        buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
        buf.Append("<tr>");
        buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
        buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            buf.Append("<a href=" + link + " class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
        buf.Append("&#160;</td>");
            buf.Append(
                "<td width=\"5\" height=\"20\">"+
                "<img src=\"./webui/button_right_side_5x20.gif\">"+
                "</td>"
            );
            buf.Append("<td width=\"5\" height=\"20\">"+
                "<img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
        buf.Append("</tr>");
        buf.Append("</table>");
        return buf.ToString();
    }
}
}
