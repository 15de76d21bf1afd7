/*
 * Renders the detail page for one presence record, picked by the id parameter. If the user's ACL
 * filter allows the record, the page loads its status history, contacts and contact-of lists; if
 * not, all three stay empty but the name header is still shown. The status history is reduced to
 * entries that differ from the one before, then sorted, and shown only when the presence feature
 * is on. Contacts are shown only when the social network feature is on. The archive page is
 * embedded between the two through call, with userid and protocol added to the shared parameters.
 */
using System;
using System.Text;
using System.Collections;

namespace dorsalin.httpd.ui
{
public class UserpresencePage : BasePage
{
    public override void processRequest(dorsalin.db.IMArchiveDB db,
                                        string uri, string request,
                                        string user, Hashtable param,
                                        StringBuilder buf)
    {
        db.getDB().setLocalEncoding(true);
        new dorsalin.framework.ConfigurationMap(param); 

        string sort        = (string)param["sort"];
        string innitOrder  = (string)param["order"];
        // sort defaults to "time". Without an order parameter, status starts as true and time as
        // false.
        if (sort == null) sort = "time";
        
        bool order = false;
        if (innitOrder == null)
        {
            if (sort.Equals("status"))  order = true; 
            if (sort.Equals("time"))    order = false;
        }
        else
            order = dorsalin.util.TypeConv.toBoolean(innitOrder);

        string id = "id";
        int    presenceId = dorsalin.util.TypeConv.toInt((string)param[id]);

        dorsalin.db.DBPresence p = db.getPresence(presenceId);
        string protocol = p.getProtocol();
        string buddy    = p.getBuddy();
        bool allowed    = aclFilter(user, p);
        dorsalin.db.DBPresenceStatus[] presenseStatus = allowed ? db.getPresenceStatuss(presenceId) : new dorsalin.db.DBPresenceStatus[0];
        // Duplicates are removed before sorting, so an entry is dropped only when it equals the
        // entry just before it in the order the database returned.
        presenseStatus = uniqueStatus(presenseStatus);
        Array.Sort(presenseStatus, getComparator(sort, order));
        dorsalin.util.TimeOffset to = (dorsalin.util.TimeOffset)dorsalin.framework.ComponentRegistry.get("time-offset");
        dorsalin.proxy.archive.MsgArchive archive=dorsalin.proxy.LookupCapability.cArchive();
        string[] contacts   = allowed ? archive.getContacts(protocol, buddy) : new string[0];
        string[] contactOum = allowed ? archive.getContactOf(protocol, buddy) : new string[0];

        // These go into the same table the archive page receives through call below.
        param["userid"]   = buddy;
        param["protocol"] = protocol;
        bool liteMode = dorsalin.util.Helper.toBoolean((string)param["lklite"]);

        dorsalin.db.DBFeatureConfig presenceConfig=(dorsalin.db.DBFeatureConfig)dorsalin.framework.ComponentRegistry.get("presence-config");
        dorsalin.db.DBFeatureConfig socialNwConfig=(dorsalin.db.DBFeatureConfig)dorsalin.framework.ComponentRegistry.get("socialnetwork-config");
        buf.Append("<a href=\"/?tpl=userinfo\"><font class=\"heading\">Detailed User Information</font></a><br><br>");
        // The header links back to this same presence page and shows the HTML-encoded full name.
        buf.Append("<a href=\"/?tpl=userpresence&id="+presenceId+"\"><img src=\"/webui/" +protocol+ ".gif\" border=0>&nbsp;&nbsp;<font class=\"subheading\">"+System.Net.WebUtility.HtmlEncode(archive.getIDAndFriendlyName(protocol, p.getBuddy(), true, true))+"</font></a><br>");
        buf.Append("<br>");

        // Contact/ContactOf
        if (socialNwConfig.isEnabled())
        {
            buf.Append("<table width=\"100%\">");
            if (contacts.Length > 0)
            {
                buf.Append("<tr><td valign=top><font class=\"subheading\">Contacts</td><td>&nbsp;</td><td align=left><table width=\"100%\"><tr><td>");
                buf.Append(getContactsDisp(archive, protocol, contacts));
                buf.Append("</td></tr></table></td></tr>");
            }
            if (contactOum.Length > 0)
            {
                buf.Append("<tr><td valign=top><font class=\"subheading\">Contact Of</td><td>&nbsp;</td><td align=left><table width=\"100%\"><tr><td>");
                buf.Append(getContactsDisp(archive, protocol, contactOum));
                buf.Append("</td></tr></table></td></tr>");
            }
            buf.Append("</table>");
            buf.Append("<br>");
        }

        call(db, "archive", request, user, param, buf);
        buf.Append("<br>");

         if(presenceConfig.isEnabled())
         {
            buf.Append("<hr>");
            buf.Append("<br>");
            buf.Append("<font class=\"subheading\">User Presence Information</font></a><br>");
            // The remove button sends its id to /removeuserpresence through removebtn's confirming
            // link.
            buf.Append("<table><tr><td>"+removebtn("Remove presence information", "/removeuserpresence?id="+presenceId)+"</td></tr></table>");
            buf.Append("<br>");

            buf.Append("<table border=\"1\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
            buf.Append("<tr bgcolor=\"#eeeeee\">");

                       uri = getURIParam(presenceId, "status",  sort, order);
            string sortImg = getSortOrderImg("status",  sort, order);
            buf.Append("<td width=\"45%\"><a href=\"" + uri + "\">&nbsp;Status" + sortImg + "</a></td>");

            uri = getURIParam(presenceId, "time",    sort, order);
            sortImg = getSortOrderImg("time",    sort, order);
            buf.Append("<td width=\"55%\"><a href=\"" + uri  + "\">&nbsp;Date"  + sortImg + "</a></td>");
            buf.Append("</tr>");

            string fmt = "ddd MMM d, h:mm tt yyyy";
            // Lite mode keeps the status table header but writes no rows.
            if (liteMode) presenseStatus = new dorsalin.db.DBPresenceStatus[0];
            for (int i=0; i < presenseStatus.Length; i++)
            {
                dorsalin.db.DBPresenceStatus info = presenseStatus[i];
                string ctext = info.getStatus();
                // Row colour is green for Online, pink for Offline and yellow for any other
                // status.
                string cindi = ctext.Equals("Online") ? "lightgreen" : ctext.Equals("Offline") ? "pink" : "lightyellow";
            
                buf.Append("<tr bgcolor=\"" +cindi+ "\">");
                buf.Append("<td>" + getStatus(protocol, info) + "</td>");
                buf.Append("<td>" + dorsalin.util.Helper.getFormattedDate(fmt, to.getDate(info.getTime())) +"</td>");
                buf.Append("</tr>");
            }
            buf.Append("</table>");
            buf.Append("<br>");
         }
    }

private string htmlbtn(string text, string link)
{
  StringBuilder buf=new StringBuilder();
  buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
  buf.Append("<tr>");
  buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
  buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;"+
"<a href="+link+" class=\"button_link\">"+ text +"</a>"+
"&#160;</td>");
  buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
  buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
  buf.Append("</tr>");
  buf.Append("</table>");
  return buf.ToString();
}

/// <summary>
/// Same markup as htmlbtn, except the link's onClick returns confirmRemove(). The browser follows
/// the link only when that returns true.
/// </summary>
private string removebtn(string text, string link)
{
  StringBuilder buf=new StringBuilder();
  buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
  buf.Append("<tr>");
  buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");

  buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;"+
"<a href="+link+" class=\"button_link\" onClick=\"return confirmRemove()\">"+ text +"</a>"+
"&#160;</td>");

  buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
  buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
  buf.Append("</tr>");
  buf.Append("</table>");
  return buf.ToString();
}

    /// <summary>
    /// Sorting by status breaks ties by time with order false, the time column's own default. Any
    /// other column sorts on itself alone.
    /// </summary>
    private dorsalin.util.ChainedComparator getComparator(string sort, bool order)
    {
        dorsalin.util.ChainedComparator comp = new dorsalin.db.DBPresenceStatusComparator(); 
        if (sort.Equals("status")) {
            comp.add("status", order).add("time", false);
        } else {
            comp.add(sort, order);
        }
        return comp;
    } 

    /// <summary>
    /// Works as on the user list: the current column flips its order. Any other column is reset to
    /// false when the page is sorted by time and to true when it is sorted by status.
    /// </summary>
    private string getURIParam(int id, string curr, string sort, bool order)
    {
        if (curr.Equals(sort))
            order = !order;
        else
        {
            if (sort.Equals("time")) order = false;
            if (sort.Equals("status"))   order = true;
        }

        return "?tpl=userpresence&id="+ id + "&sort=" +curr+ "&order=" +order;
    }

    private string getSortOrderImg(string curr, string sort, bool order)
    {
        if (!curr.Equals(sort)) return "";
        return "&nbsp;<img src=\"" +(order ? "/webui/asc.gif" : "/webui/desc.gif")+ "\" border=0>";
    }

    /// <summary>
    /// Both the status and the description are HTML-encoded. A non-empty description is appended in
    /// italics after a colon, for example "Away: &lt;i&gt;lunch&lt;/i&gt;".
    /// </summary>
    private string getStatus(string protocol, dorsalin.db.DBPresenceStatus status)
    {
        string s = status.getStatus();
        string d = status.getDescription();
        s = System.Net.WebUtility.HtmlEncode(s);
        return ((d != null) && (d.Length > 0)) ? (s + ": <i>"+System.Net.WebUtility.HtmlEncode(d)+"</i>") : s;
    }

    /// <summary>
    /// Joins contacts with commas. A contact with a presence id links to its own detail page, and
    /// one whose id is 0 is written as the bare user id.
    /// </summary>
    private string getContactsDisp(dorsalin.proxy.archive.MsgArchive archive, string protocol, string[] contact)
    {
        StringBuilder buf = new StringBuilder();
        for (int i=0; i < contact.Length; i++)
        {
            if (i != 0) buf.Append(", ");
            string uid = contact[i];
            int    id  = archive.getPresenceID(protocol, uid); 
            if (id == 0)
                buf.Append(uid);
            else
                buf.Append("<a href=\"/?tpl=userpresence&id="+id+"\">" + System.Net.WebUtility.HtmlEncode(archive.getIDAndFriendlyName(protocol, uid, false, false)) +"</a>");
        }
        return buf.ToString();
    }

    /// <summary>
    /// Keeps the first entry and each entry whose status or description differs from the one
    /// directly before it. For example, Online, Online, Away, Online becomes Online, Away, Online.
    /// </summary>
    private dorsalin.db.DBPresenceStatus[] uniqueStatus(dorsalin.db.DBPresenceStatus[] status)
    {
        ArrayList list = new ArrayList();
        for (int i=0; i < status.Length; i++)
            if (statusChanged(status, i)) list.Add(status[i]);

        dorsalin.db.DBPresenceStatus[] uniqueStatus = new dorsalin.db.DBPresenceStatus[list.Count];
        for (int i=0; i < uniqueStatus.Length; i++)
            uniqueStatus[i] = (dorsalin.db.DBPresenceStatus)list[i];
        return uniqueStatus;
    }

    private bool statusChanged(dorsalin.db.DBPresenceStatus[] status, int idx)
    {
        // The first entry has nothing to compare with and is always kept.
        if (idx == 0) return true;
        dorsalin.db.DBPresenceStatus current = status[idx];
        dorsalin.db.DBPresenceStatus prev    = status[idx-1];
        if (current.getStatus().Equals(prev.getStatus()) && current.getDescription().Equals(prev.getDescription()))
            return false;
        return true;
    }
}
}
