using System.Collections;
using System.Text;
using dorsalin.db;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// The participant selection rows of a memberform, preceded by an "allusers" choice; the
	/// header's onAllorParticipant() disables the participant fields while all users is chosen.
	/// </summary>
	public class AllorparticipantselectPage : BasePage
	{
		public override void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);

			buf.Append("<tr><td>All users&nbsp;</td><td><INPUT TYPE=\"RADIO\" NAME=\"allusers\" VALUE=\"true\" CHECKED onChange=\"onAllorParticipant()\"></td><td>Apply to every IM account</td></tr>");
			buf.Append("<tr><td>Participant&nbsp;</td><td><INPUT TYPE=\"RADIO\" NAME=\"allusers\" VALUE=\"false\" onChange=\"onAllorParticipant()\"></td><td>Apply to the participant chosen below</td></tr>");
			call(db, "participantselect", request, user, param, buf);
		}
	}
}
