/*
 * Saves the periodic report settings posted from the admin form, then redirects back to that admin
 * page. Numeric fields are parsed and clamped, the hour is converted from 12-hour form to 0–23,
 * and the values are committed through one database handle that is always closed.
 */
using System;
using System.Collections;
using dorsalin.db;
using dorsalin.httpd;
using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;
namespace dorsalin.httpd.ui
{
	public class PeriodicReportConfig:LogCapability, HttpdURIHandler, Redirectable
	{
		/// <summary>
		/// Unparseable input returns defaultValue; a maxValue not greater than minValue means no
		/// upper bound.
		/// </summary>
		private int getInt(Hashtable param, string name, int defaultValue, int minValue, int maxValue)
		{
			try
			{
				int value = Helper.toInt(((string) param[name]));
				if (value < minValue)
				{
					value = minValue;
				}
				if (maxValue > minValue)
				{
					if (value > maxValue)
						value = maxValue;
				}
				return value;
			}
			catch (Exception)
			{}
			return defaultValue;
		}
		
		public void  processRequest(string uri, string request, string user, Hashtable param, Connection output)
		{
			string server = (string) param["server"];
			string from = (string) param["from"];
			string subject = (string) param["subject"];
			// A maximum of -1 leaves freq bounded only below at 1.
			int freq = getInt(param, "freq", 1, 1, - 1);
			int hour = getInt(param, "hour", 0, 0, 12);
			int hourzone = getInt(param, "hourzone", 0, 0, 1);
			// The hour becomes 24-hour form, e.g. hour 7 with hourzone 1 gives 19, and 12 with
			// hourzone 1 gives 24, which is capped to 23.
			hour += (hourzone * 12);
			if (hour > 23)
				hour = 23;
			
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				db.getPeriodicReportNotif().setServer(server).setFrom(from).setSubject(subject).setFreq(freq).setReportHour(hour).commit();
			}
			finally
			{
				db.close();
			}
			
			// The redirect is raised as an exception after the finally block has closed the
			// database.
			throw new RedirectException("/?tpl=admin_periodicreport");
		}
	}
}
