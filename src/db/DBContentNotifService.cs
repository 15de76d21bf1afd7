using System;
using System.Collections;
using System.Text;
using System.Threading;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.db
{
	/// <summary>
	/// The "content-notif" background service. Every 30 seconds it closes stale single-accept
	/// listeners and flows, purges stale auth tokens, resets a stuck KD client link and compacts the
	/// KD client store. It also reads the archive for messages committed since its last look and
	/// mails a content notification when one matches a keyword rule, and mails the periodic reports
	/// at their set hour.
	/// </summary>
	public class DBContentNotifService : LookupCapability, Runnable, Startable, Stopable
	{
		private const int INTERVAL_MSEC = 30000;

		private ArrayList m_listeners = ArrayList.Synchronized(new ArrayList());
		private Thread m_thread;
		/// <summary>
		/// Messages archived at or after this time (seconds, local) are not yet checked against the
		/// content notification rules.
		/// </summary>
		private int m_notifFrom;
		/// <summary>
		/// Day number of the last periodic report run, so a report goes out once on its day.
		/// </summary>
		private int m_lastReportDay = 0;

		public DBContentNotifService()
		{
			m_notifFrom = new TimeOffset().currTime();
		}

		public void addListener(AbstractListener l)
		{
			m_listeners.Add(l);
		}

		/// <summary>
		/// Creates the content notification and periodic report settings records if the database
		/// has none yet, then starts the background thread.
		/// </summary>
		public void start()
		{
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				try { db.getEmailNotifID(); }
				catch (Exception) { db.newEmailNotif().setFreqqual("m").commit(); }
				try { db.getPeriodicReportNotifID(); }
				catch (Exception) { db.newPeriodicReportNotif().setFreq(1).commit(); }
			}
			finally
			{
				db.close();
			}
			m_thread = Helper.startThread("content-notif", this);
		}

		public void stop()
		{
			if (m_thread != null)
				m_thread.Interrupt();
		}

		public void run()
		{
			while (true)
			{
				try
				{
					Thread.Sleep(INTERVAL_MSEC);
				}
				catch (ThreadInterruptedException)
				{
					break;
				}
				try
				{
					background();
				}
				catch (Exception e)
				{
					log().error("background pass failed", e);
				}
			}
		}

		/// <summary>
		/// One background pass, as the thread runs it every 30 seconds.
		/// </summary>
		public void background()
		{
			lock (this)
			{
				object[] list = m_listeners.ToArray();
				for (int i = 0; i < list.Length; i++)
				{
					AbstractListener l = (AbstractListener)list[i];
					if (l.closeIfStale())
						m_listeners.Remove(l);
				}
				if (cFlowMgr() != null)
					cFlowMgr().closeIfStale();
				if (cAuthToken() != null)
					cAuthToken().purgeStale();
				if (cKDClient() != null)
					cKDClient().resetIfStuck();
				if (cKDClientStore() != null)
					cKDClientStore().compact();

				contentNotif();
				periodicReports();
			}
		}

		/// <summary>
		/// Sends the report of one periodic report recipient at once.
		/// </summary>
		public void runPeriodicReport(int id)
		{
			string[] mail = null;
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				DBPeriodicReportNotif pr = db.getPeriodicReportNotif();
				mail = report(db, pr, db.getPeriodicReportNotifUser(id));
			}
			finally
			{
				db.close();
			}
			send(mail);
		}

		private void contentNotif()
		{
			DBFeatureConfig conf = (DBFeatureConfig)ComponentRegistry.get("contentnotif-config");
			int now = cTimeOffset().currTime();
			// messages archived while the feature is off are not reported later
			if (conf == null || !conf.isEnabled())
			{
				m_notifFrom = now;
				return;
			}

			string[] mail = null;
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				DBEmailNotif email = db.getEmailNotif();
				int period = Helper.toTimeSecs(email.getFreq() + email.getFreqqual());
				if (now < m_notifFrom + period)
					return;

				ContentNotifRuleColl rules = new ContentNotifRuleColl();
				rules.read(Buffer.wrap(Helper.getBytes(email.getRules())));
				string[] names = rules.getRuleNames();

				StringBuilder body = new StringBuilder();
				DBConversation[] convs = db.getConversations();
				for (int i = 0; i < convs.Length && names.Length > 0; i++)
				{
					if (convs[i].getEndTime() < m_notifFrom)
						continue;
					DBMessage[] msgs = db.getMessages(convs[i].getID());
					for (int j = 0; j < msgs.Length; j++)
					{
						int t = msgs[j].getTime();
						if (t < m_notifFrom || t >= now)
							continue;
						string rule = match(rules, names, msgs[j].getMessage());
						if (rule != null)
							body.Append("[" + rule + "] " + convs[i].getProtocol() + " " + convs[i].getFrom()
								+ " - " + convs[i].getTo() + "\r\n" + line(msgs[j]));
					}
				}
				m_notifFrom = now;
				if (body.Length > 0)
					mail = new string[] { email.getServer(), email.getFrom(), email.getTo(), email.getSubject(), body.ToString() };
			}
			finally
			{
				db.close();
			}
			send(mail);
		}

		/// <summary>
		/// The name of the first rule with a keyword in msg (case ignored), or null.
		/// </summary>
		private static string match(ContentNotifRuleColl rules, string[] names, string msg)
		{
			string lower = msg.ToLower();
			for (int i = 0; i < names.Length; i++)
			{
				string[] keywords = rules.getRule(names[i]).getKeywords();
				for (int k = 0; k < keywords.Length; k++)
					if (keywords[k].Length > 0 && lower.IndexOf(keywords[k].ToLower()) >= 0)
						return names[i];
			}
			return null;
		}

		/// <summary>
		/// At the report hour, once every freq days, mails each recipient the report of its account.
		/// </summary>
		private void periodicReports()
		{
			DBFeatureConfig conf = (DBFeatureConfig)ComponentRegistry.get("periodicreport-config");
			if (conf == null || !conf.isEnabled())
				return;

			DateTime now = DateTime.Now;
			int today = (int)(now.Ticks / TimeSpan.TicksPerDay);
			ArrayList mails = new ArrayList();
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				DBPeriodicReportNotif pr = db.getPeriodicReportNotif();
				if (now.Hour != pr.getReportHour() || today - m_lastReportDay < Math.Max(1, pr.getFreq()))
					return;
				m_lastReportDay = today;
				DBPeriodicReportNotifUser[] users = db.getPeriodicReportNotifUsers();
				for (int i = 0; i < users.Length; i++)
					mails.Add(report(db, pr, users[i]));
			}
			finally
			{
				db.close();
			}
			for (int i = 0; i < mails.Count; i++)
				send((string[])mails[i]);
		}

		/// <summary>
		/// The report mail of one recipient: the messages of the last freq days in the
		/// conversations of its account.
		/// </summary>
		private string[] report(IMArchiveDB db, DBPeriodicReportNotif pr, DBPeriodicReportNotifUser u)
		{
			string protocol = u.getProtocol();
			string userid = u.getUserid().ToLower();
			int since = cTimeOffset().currTime() - Math.Max(1, pr.getFreq()) * 24 * 60 * 60;

			StringBuilder body = new StringBuilder();
			DBConversation[] convs = db.getConversations();
			for (int i = 0; i < convs.Length; i++)
			{
				DBConversation c = convs[i];
				if (!c.getProtocol().Equals(protocol) || c.getEndTime() < since
					|| !(c.getFrom().Equals(userid) || c.getTo().Equals(userid)))
					continue;
				body.Append("\r\n" + c.getProtocol() + " " + c.getFrom() + " - " + c.getTo() + "\r\n");
				DBMessage[] msgs = db.getMessages(c.getID());
				for (int j = 0; j < msgs.Length; j++)
					if (msgs[j].getTime() >= since)
						body.Append(line(msgs[j]));
			}
			if (body.Length == 0)
				body.Append("No messages.\r\n");
			return new string[] { pr.getServer(), pr.getFrom(), u.getEmailTo(), pr.getSubject() + " " + u.getUserid(), body.ToString() };
		}

		private string line(DBMessage m)
		{
			return cTimeOffset().getDate(m.getTime()).ToString("yyyy-MM-dd HH:mm:ss") + " " + m.getSender() + ": " + m.getMessage() + "\r\n";
		}

		/// <summary>
		/// mail is server, from, to, subject, body; null sends nothing.
		/// </summary>
		private void send(string[] mail)
		{
			if (mail == null)
				return;
			try
			{
				Helper.sendEmail(mail[0], mail[1], mail[2], mail[3], mail[4]);
			}
			catch (Exception e)
			{
				log().warn("could not send mail to " + mail[2] + " through " + mail[0] + ": " + e.Message);
			}
		}
	}
}
