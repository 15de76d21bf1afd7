/*
 * Serializes the archive's policy settings into a Configuration tree rooted at a "policy" element,
 * and restores them from such a tree into the database. export builds the tree one section at a
 * time: friendly names, groups, feature switches and lists, notification texts, content rules,
 * text replacements, reports and proxies. Each helper adds one child element. importconf reads the
 * same sections back in matching order through import helpers. Both directions share the s_nameMap
 * table for property element names and the generic export/importconf pair for database objects.
 * Import must run importGroups before importFeatureConf, because intragroup lists are resolved
 * through the m_groupMap name-to-id table that importGroups fills.
 */
using System.Collections;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;


namespace dorsalin.httpd.ui
{
	/**
	 *  This class provides methods to import and export a set of policies (configurations)
	 *  to and from the database.
	 */
	public class PolicyImportExport : dorsalin.proxy.LookupCapability
	{
		//
		// This method takes out the whole configglobal tree. The idea is to then store this
		// XML node to a file using the FileUtil functions: writeToXMLFile(XMLNodeAdapter, Writer)
		// this will take care of writing the XML to the file and a matching importconf() method
		// will do the opposite.
		//
		public Configuration export(IMArchiveDB db)
		{

			// The root element is the conf that importconf later receives; import reads its
			// attributes and child sections directly from it.
			ConfigurationImpl conf = new ConfigurationImpl("policy");

			// The version of IM Archive that produced this configuration
			// file (or packet)
			conf.setAttribute("productversion", ComponentRegistry.getVersion());
			// The timestamp is taken through the TimeOffset helper and formatted as month
			// abbreviation, day and year, then 24-hour time.
			TimeOffset tf = cTimeOffset();
			string currdate = Helper.getFormattedDate("MMM d, yyyy HH:mm",
				 tf.getDate(tf.currTime()));

			// The date and address attributes are informational only; on import, only
			// productversion is read from the root.
			conf.setAttribute("date", currdate);

			conf.setAttribute("address", ComponentRegistry.getLocalIPAddress() );

			// Export all feature configurations
			exportFriendlyNames(conf, db, db.getFriendlyNames());
			// Groups are exported together with their members, so importGroups can recreate each
			// group and reattach users by protocol and userid.
			exportGroups(conf, db, db.getGroups(null));

			// Export attribute(feature enable/disable) and whitelist/blacklist
			exportFeatureConf(conf, db,
				new string[] {
						 "socialnetwork",
						 "presence",
						 "alwayscountmsgs",
						 "indexer",
						 "log",
						 "msnallow",
						 "aimallow",
						 "yimallow",
						 "security",
						 "security",
						 "contentpolicy",
						 "filetransferaudit",
						 "filetransfer",
						 "notifsender",
						 "notifrecipient",
						 "contentnotif",
						 "contentblock",
						 "periodicreport",
						 "loginaccts",
						 "proxy",
						 "aliashostname",
			 },
			 new string[] {
						 "log",
						 "permission",
						 "security",
						 "filetransfer",
			 },
			 new string[] {
				 "log",
				 "permission",
			 } );

			// Each remaining section is written as its own child of the root; importconf calls the
			// matching import methods in the same order.
			exportBannedFileExt(conf, db);
			exportCapabilityNotif(conf, db);
			exportContentNotif(conf, db);
			exportContentBlock(conf, db);
			exportTxtReplaceRules(conf, db);
			exportPeriodicReport(conf, db);
			exportIncomingProxy(conf, db);
			exportOutgoingProxy(conf, db);

			return conf;
		}

		/// <summary>
		/// Reads every member child of a whitelist or blacklist element, builds an AccountID from
		/// its protocol and userid texts, and adds it to the feature's list. The whitelist flag
		/// selects the list: importFeatureConf passes true for whitelist elements and false for
		/// blacklist elements.
		/// </summary>
		private void addToFeatureList(IMArchiveDB db, DBFeatureConfig feature, bool whitelist, Configuration conf)
		{
			Configuration[] members = conf.getChildren("member");

			for(int j = 0 ; j < members.Length ; j++ )
			{
				string protocol = members[j].getChild("protocol", false).getValue().getString();
				string userid = members[j].getChild("userid", false).getValue().getString();

				AccountID userkey = new AccountID(protocol, userid);

				feature.addToList( db, userkey, whitelist);
			}
		}

		//
		// Imports all configurations from an XML file...
		//
		public void importconf( IMArchiveDB db, Configuration conf )
		{
			// The productversion attribute written by export decides whether the file is accepted
			// at all.
			string importedVersion = conf.getAttribute("productversion").getString();

			//
			// Only restore if imported and target are same version
			//
			if(! ComponentRegistry.getVersion().Equals(importedVersion))
			{
				// A file from another version is ignored silently: nothing is written and no
				// exception is raised.
				return;
			}

			// A null db means the caller has no open connection. The method then opens its own
			// connection and, through needCloseDB, closes only that one in the finally block, even
			// when an import step throws.
			bool needCloseDB = (db == null);

			if (needCloseDB)
				db = new IMArchiveDBImpl(false);

			try
			{
			
			//
			// First connect the policies and attributes to their
			// buddy lists. This has to be done first since the
			// id within this database will change...
			//

			importFriendlyNames(db, conf);
			// importGroups fills m_groupMap, which importFeatureConf uses to turn intragroup group
			// names into ids, so this order must be kept.
			importGroups(db, conf);

			// Imports feature conf from imported conf file...
			// but makes sure the constants are the same.
			importFeatureConf(db, conf);

			// Banned file extensions and text replacements are read from the root itself; the
			// other sections each look up their own wrapper element first.
			importBannedFileExt(conf, db);
			importCapabilityNotif(conf, db);
			importContentNotif(conf, db);
			importContentBlock(conf, db);
			importTxtReplaceRules(conf, db);
			importPeriodicReport(conf, db);
			importIncomingProxy(conf, db);
			importOutgoingProxy(conf, db);
			} finally
			{
				if (needCloseDB)
					db.close();
			}
		}
		/// <summary>
		/// Banned file extensions live directly under the root, in the element whose name s_nameMap
		/// gives for bannedFileEx.
		/// </summary>
		public void importBannedFileExt(Configuration conf, IMArchiveDB db)
		{
			importProperty(conf, db, "bannedFileEx");
		}
		public void importCapabilityNotif( Configuration conf, IMArchiveDB db )
		{
			// Notification texts are grouped under one capability-notif element; each
			// importProperty call copies one text back into the archive property of the same name.
			Configuration obj = conf.getChild("capability-notif", false);
			if(obj == null)
				return;	// nothing to import.

			importProperty(obj, db, Constants.INT_NOTIFMSG_ARCHIVE_SECURE_NAME);
			importProperty(obj, db, Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME);
			importProperty(obj, db, Constants.INT_NOTIFMSG_NOARCHIVE_SECURE_NAME);
			importProperty(obj, db, Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME);
			importProperty(obj, db, Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME);
			importProperty(obj, db, Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME);
			importProperty(obj, db, Constants.EXT_SECUREIMLINK_NAME);
			importProperty(obj, db, Constants.NOTIFMSG_BLOCKED_NAME);
			importProperty(obj, db, Constants.NOTIFMSG_BLOCKED_CONTENT_NAME);
			importProperty(obj, db, Constants.FILE_TRANSFER_BLOCKED_NAME);
		}
		
		/// <summary>
		/// Restores feature state in four passes over the root's children: enabled flags, whitelist
		/// members, blacklist members and intragroup group lists. Each element names its feature
		/// through its type attribute.
		/// </summary>
		private void importFeatureConf( IMArchiveDB db, Configuration conf )
		{
			Configuration[] features = conf.getChildren( "feature" );
			for(int i = 0 ; i < features.Length ; i++ )
			{
				string type = features[i].getAttribute("type").getString();
				bool enabled = features[i].getAttribute("enabled").getBoolean();

				// getFeature resolves the type through the component registry, so a type with no
				// registered component yields null here.
				DBFeatureConfig feature = getFeature(type);
				feature.setEnabled(db, enabled);
			}
			

			features = conf.getChildren("whitelist");

			for(int i = 0 ; i < features.Length ; i++)
			{
				string type = features[i].getAttribute("type").getString();
				DBFeatureConfig feature = getFeature(type);

				addToFeatureList(db, feature, true, features[i]);
			}

			features = conf.getChildren("blacklist");

			for(int i = 0 ; i < features.Length ; i++)
			{
				string type = features[i].getAttribute("type").getString();
				DBFeatureConfig feature = getFeature(type);

				addToFeatureList(db, feature, false, features[i]);
			}

			features = conf.getChildren("intragroup");

			for(int i = 0 ; i < features.Length ; i++)
			{
				string type = features[i].getAttribute("type").getString();

				DBFeatureConfig feature = getFeature(type);
				Configuration[] groups = features[i].getChildren("group");
				DBGroup[] gr = new DBGroup[groups.Length];

				for(int j = 0 ; j < gr.Length ; j++)
				{
					// Group names are translated to ids through m_groupMap, which holds the groups
					// that existed before import plus those importGroups just created.
					int grid = m_groupMap.getInt(groups[j].getChild("name").getValue().getString() );
					feature.addToIntraGroup(db, db.getGroup(grid));
				}
			}	
		}
		/// <summary>
		/// Copies each listed property from the child element of the same name into obj, using an
		/// empty string when that element has no value. A null obj or null conf means there is
		/// nothing to import. Callers pass commit false when they still have fields to set before
		/// saving, as importContentNotif does.
		/// </summary>
		public void importconf( AppDBObject obj, Configuration conf, string[] prop, bool commit )
		{
			if(conf == null || obj == null)
				return;	// nothing to import.

			Configuration[] kids = conf.getChildren();
			
			for(int i = 0 ; i < prop.Length ; i++)
			{
				obj.set(prop[i], conf.getChild( prop[i] ).getValue("").getString());
			}

			if(commit)
			{
				obj.commit();
			}
		}
		public void importIncomingProxy( Configuration conf, IMArchiveDB db )
		{
			// The enabled attribute switches the proxyd-socks4 feature, and the whitelist
			// attribute switches the port whitelist; exportIncomingProxy writes both from the same
			// two objects.
			conf = conf.getChild("incomingproxy", false);
			if(conf == null)
				return;	// nothing to import.

			// activate proxy
			getFeature("proxyd-socks4").setEnabled(
				db,
				conf.getAttribute("enabled").getBoolean());
			cProxyPortWhiteListConf().setEnabled(db, conf.getAttribute("whitelist").getBoolean());

			// The allowed and banned port lists are plain archive properties, stored under their
			// s_nameMap element names.
			importProperty(conf, db, Constants.ALLOWED_PROXYD_PORTS_NAME);
			importProperty(conf, db, Constants.BANNED_PROXYD_PORTS_NAME);

		}
		public void exportIncomingProxy(ConfigurationImpl conf, IMArchiveDB db)
		{
			ConfigurationImpl pconf = new ConfigurationImpl("incomingproxy");
			conf.addChild(pconf);

			// activate proxy
			DBFeatureConfig feature = getFeature("proxyd-socks4");

			// Booleans are written with bool.ToString, giving True or False, and read back with
			// getBoolean on import.
			pconf.setAttribute("enabled", feature.isEnabled().ToString() );
			pconf.setAttribute("whitelist", cProxyPortWhiteListConf().isEnabled().ToString());

			exportProperty(pconf, db, Constants.ALLOWED_PROXYD_PORTS_NAME);
			exportProperty(pconf, db, Constants.BANNED_PROXYD_PORTS_NAME);
		}
		public void importOutgoingProxy( Configuration conf, IMArchiveDB db )
		{
			conf = conf.getChild("outgoingproxy", false);
			if(conf == null)
				return;	// nothing to import.

			// Update proxy gateway configuration
			DBSocks4Proxy obj = db.getSocks4Proxy();
			// A kid is null when the file lacks that proxy; importconf then returns, and that
			// proxy keeps its current settings.
			Configuration kid = conf.getChild("socks4", false);

			// These property lists must match those in exportOutgoingProxy; socks4 carries no
			// userid or password.
			importconf( obj, kid, new string[] { "enabled", "server", "port" }, true );

			DBSocks5Proxy obj2 = db.getSocks5Proxy();
			kid = conf.getChild("socks5", false);

			importconf( obj2, kid,
				new string[] { "enabled", "userid", "password", "server", "port" }, true );

			DBHttpProxy obj3 = db.getHttpProxy();
			kid = conf.getChild("httpproxy", false);

			importconf( obj3, kid,
				new string[] { "enabled", "userid", "password", "server", "port" }, true );

			// Reloading afterwards makes the upstream proxy component pick up the settings just
			// committed.
			LookupCapability.cUpstreamProxy().reload(db);
		}
		public void exportOutgoingProxy(ConfigurationImpl conf, IMArchiveDB db)
		{
			ConfigurationImpl pconf = new ConfigurationImpl("outgoingproxy");
			conf.addChild(pconf);

			// export returns the element it filled, so each proxy element is built and attached in
			// one expression.
			pconf.addChild(
				export(db.getSocks4Proxy(),
				  new ConfigurationImpl("socks4"),
				  new string[] { "enabled", "server", "port" }
			  ));

			pconf.addChild(
				export(db.getSocks5Proxy(),
				  new ConfigurationImpl("socks5"),
				  new string[] { "enabled", "userid", "password", "server", "port" }
			  ));

			pconf.addChild(
				export(db.getHttpProxy(),
				  new ConfigurationImpl("httpproxy"),
				  new string[] { "enabled", "userid", "password", "server", "port" }
			  ));
		}
		public void importPeriodicReport( Configuration conf, IMArchiveDB db )
		{
			conf = conf.getChild("periodic-report", false);
			
			if(conf == null)
				return;	// nothing to import.

			DBPeriodicReportNotif obj = db.getPeriodicReportNotif();
			// Existing per-user entries are fetched before the loop, so imported rules can update
			// them instead of adding copies.
			DBPeriodicReportNotifUser[] users = db.getPeriodicReportNotifUsers();

			// The report settings are committed immediately, independently of the per-user rules
			// below.
			importconf(obj, conf, new string[] {
				"server", "from", "to", "subject", "freq", "freqqual", "reportHour"}, true);
			
			// create lookup
			InitializableHashMap lkup = new InitializableHashMap();

			// lkup maps the AccountID key of each existing user entry to its database id.
			for(int i = 0 ; i < users.Length; i++)
			{
				AccountID userkey = new AccountID(users[i].getProtocol(), users[i].getUserid());
				lkup.putInit(userkey.getKey(), users[i].getID());
			}

			Configuration[] rules = conf.getChildren("rule");
			for(int i = 0 ; i < rules.Length ; i++)
			{
				string protocol = rules[i].getChild("protocol", false).getValue().getString();
				string userid = rules[i].getChild("userid", false).getValue().getString();
				string emailto = rules[i].getChild("emailTo", false).getValue().getString();


				string key = AccountID.getKey(protocol, userid);
				// A default of 0 marks a user with no entry yet. A rule for a user already present
				// finds that id and only its emailTo is replaced; a new user gets a freshly
				// committed row.
				int contnotifid = lkup.getInt(key, 0);

				if (contnotifid == 0)
				{
					// create new object
					contnotifid = db.newPeriodicReportNotifUser()
						.setProtocol(protocol)
						.setUserid(userid)
						.setEmailTo(emailto)
						.commit().getID();
				}
				else
				{
					// modify object
					contnotifid = db.getPeriodicReportNotifUser(contnotifid)
						.setEmailTo(emailto)
						.commit().getID();
				}

				// Recording the id, whether new or existing, makes a second rule for the same user
				// in the file update that row instead of creating another.
				lkup.putInit(key, contnotifid);
			}
		}
		public void exportPeriodicReport(ConfigurationImpl conf, IMArchiveDB db)
		{
			DBPeriodicReportNotif obj = db.getPeriodicReportNotif();
			DBPeriodicReportNotifUser[] users = db.getPeriodicReportNotifUsers();

			ConfigurationImpl pconf = new ConfigurationImpl("periodic-report");
			conf.addChild(pconf);

			// Report settings and per-user rules use the same element names that
			// importPeriodicReport reads back.
			export(obj, pconf, new string[] {
				"server", "from", "to", "subject", "freq", "freqqual", "reportHour"});

			for(int i = 0 ; i < users.Length ; i++)
			{
				ConfigurationImpl rule = new ConfigurationImpl("rule");

				export(users[i], rule, new string[] {
					"protocol", "userid", "emailTo"});

				pconf.addChild(rule);
			}
		}
		public void importContentBlock( Configuration conf, IMArchiveDB db )
		{
			conf = conf.getChild("content-block", false);
			
			if(conf == null)
				return;	// nothing to import.

			// create table of existing content rules
			DBContentRule[] rules = db.getContentRules();

			// lkup holds one protocol:value:group string per existing rule. The name is left out,
			// so two rules that differ only by name count as the same rule.
			CollSet lkup = new CollSet();

			for(int i = 0 ; i < rules.Length; i++)
			{
				lkup.add(rules[i].getProtocol()+":"+rules[i].getValue()+":"+rules[i].getGroup());
			}

			Configuration[] importingRules = conf.getChildren("rule");
			for(int i = 0 ; i < importingRules.Length ; i++)
			{
				string protocol = importingRules[i].getChild("protocol",     false).getValue().getString();
				string name     = importingRules[i].getChild("name",         true).getValue("").getString();
				string value    = importingRules[i].getChild("value",        false).getValue().getString();
				string group    = importingRules[i].getChild("group",        true).getValue("").getString();

				// For protocol aim, value foo and an empty group, the key is "aim:foo:", the same
				// form built from the existing rules above.
				string key      = protocol+":"+value+":"+group;

				if (! lkup.contains(key))
				{
					//
					// Add rule only if it doesnt exist yet. Duplicates
					// cause problems in the blocker.
					//
					db.newContentRule()
						.setProtocol(protocol)
						.setName(name)
						.setValue(value)
						.setGroup(group)
						.commit();
	
					// Adding the key here also keeps a rule repeated within the same file from
					// being created twice.
					lkup.add(key);
				}
			}

			// Forces reload of the content block rules in the archive capability module.
			cArchive().reloadContentBlockRules(db);
		}
		public void exportContentBlock(ConfigurationImpl conf, IMArchiveDB db)
		{
			ConfigurationImpl cbConf = new ConfigurationImpl("content-block");
			conf.addChild(cbConf);

			DBContentRule[] rules = db.getContentRules();
			for(int i = 0 ; i < rules.Length; i++)
			{
				ConfigurationImpl rule = new ConfigurationImpl("rule");
				cbConf.addChild(rule);

				// The child names protocol, name, value and group are exactly those
				// importContentBlock reads.
				export(rules[i], rule, new string[] {
					"protocol",
					"name",
					"value",
					"group"});
			}
		}
		public void exportTxtReplaceRules(ConfigurationImpl conf, IMArchiveDB db)
		{
			// Text replacement pairs come from the archive component rather than from db. Each
			// txtreplace element goes straight under the root, with no wrapper, which is where
			// importTxtReplaceRules looks for it.
			RegexPatternValue[] rules = cArchive().getTxtReplace();
			for(int i = 0 ; i < rules.Length; i++ )
			{
				ConfigurationImpl pairConf = new ConfigurationImpl("txtreplace");
				conf.addChild(pairConf);

				ConfigurationImpl nameConf = new ConfigurationImpl("name");
				nameConf.setValue(rules[i].getName());
				pairConf.addChild(nameConf);

				ConfigurationImpl valueConf = new ConfigurationImpl("value");
				valueConf.setValue(rules[i].getValue());
				pairConf.addChild(valueConf);
			}
		}
		public void importTxtReplaceRules(Configuration conf, IMArchiveDB db)
		{
			Configuration[] txtreplace = conf.getChildren("txtreplace");

			for(int i = 0 ; i < txtreplace.Length; i++)
			{
				Configuration nameConf = txtreplace[i].getChild("name", false);
				Configuration valueConf = txtreplace[i].getChild("value", false);

				// A pair missing either its name or its value element is skipped.
				if(nameConf != null && valueConf != null)
				{
					string name = nameConf.getValue("").getString();
					string value = valueConf.getValue("").getString();

					// An empty name is skipped; the value may be empty.
					if(name.Length > 0)
					{
						try{
							// The pattern is created with id 0 and handed to the archive
							// component. An exception from creating or adding it skips only that
							// pair, and the loop goes on.
							RegexPatternValue newPattern = new RegexPatternValue(0, name, value);
							cArchive().addTxtReplace(db, newPattern);
						}
						catch(System.Exception ){}
					}
				}
			}
		}
		public void importContentNotif( Configuration conf, IMArchiveDB db )
		{
			conf = conf.getChild("content-notif", false);
			
			if(conf == null)
				return;	// nothing to import.

			DBEmailNotif obj = db.getEmailNotif();
			string rule = obj.getRules();
			// The stored rules are a serialized collection held as a string. It is turned back
			// into bytes and read into ruliarray, so imported rules are added to the collection
			// that already exists.
			Buffer buf = Buffer.wrap( Helper.getBytes(rule) );

			ContentNotifRuleColl ruliarray = new ContentNotifRuleColl();
			ruliarray.read(buf);

			// commit is false here because setRules below still has to run; the single commit at
			// the end saves both the settings and the rules.
			importconf(obj, conf, new string[] {
				"server", "from", "to", "subject", "freq", "freqqual"}, false);

			Configuration[] rules = conf.getChildren("rule");
			for(int i = 0 ; i < rules.Length ; i++)
			{
				string name = rules[i].getChild("name", false).getValue().getString();
				// Keywords travel as one joined string; Helper.split reverses the Helper.join used
				// in exportContentNotif.
				string[] keywords = Helper.split(rules[i].getChild("keywords", false).getValue().getString());

				ContentNotifRule feat = new ContentNotifRule().setName(name).setKeywords(keywords);
				ruliarray.add(feat);
			}

			// The collection is written to a fresh buffer and flipped so the written bytes can be
			// read. The bytes are turned back into a string, and done releases the buffer.
			buf = Buffer.allocate();
			ruliarray.write(buf);
			rule = Helper.toString(buf.flip().getRemaining());
			buf.done();

			obj.setRules(rule);
			obj.commit();
		}
		public void exportContentNotif(ConfigurationImpl conf, IMArchiveDB db)
		{
			DBEmailNotif obj = db.getEmailNotif();
			string freqqual = obj.getFreqqual();
			Buffer buf = Buffer.wrap( Helper.getBytes(obj.getRules()) );

			ContentNotifRuleColl ruliarray = new ContentNotifRuleColl();
			ruliarray.read(buf);

			// Rules are exported by name: getRuleNames gives the list, and getRule fetches each
			// rule.
			string[] ruleNames = ruliarray.getRuleNames();

			ConfigurationImpl emailConf = new ConfigurationImpl("content-notif");

			export(obj, emailConf, new string[] { "server", "from", "to", "subject", "freq", "freqqual"});

			for(int i = 0 ; i < ruleNames.Length ; i++)
			{
				ContentNotifRule rule = ruliarray.getRule(ruleNames[i]);
				ConfigurationImpl feat = new ConfigurationImpl("rule");
				feat.addChild(new ConfigurationImpl("name").setValue(rule.getName()));
				feat.addChild(new ConfigurationImpl("keywords").setValue(Helper.join(rule.getKeywords())));

				emailConf.addChild(feat);
			}

			conf.addChild(emailConf);
		}
		public void exportBannedFileExt(ConfigurationImpl conf, IMArchiveDB db)
		{
			exportProperty(conf, db, "bannedFileEx");
		}
		/// <summary>
		/// Uses the same ten property names as importCapabilityNotif, so each text round-trips
		/// under its s_nameMap element name.
		/// </summary>
		public void exportCapabilityNotif( ConfigurationImpl conf, IMArchiveDB db )
		{
			ConfigurationImpl obj = new ConfigurationImpl("capability-notif");

			exportProperty(obj, db, Constants.INT_NOTIFMSG_ARCHIVE_SECURE_NAME);
			exportProperty(obj, db, Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME);
			exportProperty(obj, db, Constants.INT_NOTIFMSG_NOARCHIVE_SECURE_NAME);
			exportProperty(obj, db, Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME);
			exportProperty(obj, db, Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME);
			exportProperty(obj, db, Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME);
			exportProperty(obj, db, Constants.EXT_SECUREIMLINK_NAME);
			exportProperty(obj, db, Constants.NOTIFMSG_BLOCKED_NAME);
			exportProperty(obj, db, Constants.NOTIFMSG_BLOCKED_CONTENT_NAME);
			exportProperty(obj, db, Constants.FILE_TRANSFER_BLOCKED_NAME);

			conf.addChild(obj);
		}

		public void exportProperty(ConfigurationImpl conf, IMArchiveDB db, string prop)
		{
			// The element name comes from s_nameMap. importProperty looks up the same name, so a
			// property exported here is found again on import.
			ConfigurationImpl ci = new ConfigurationImpl(s_nameMap.getString(prop));
			ci.setValue(LookupCapability.cArchive().getProperty(prop));
			conf.addChild(ci);
		}

		public void importProperty(Configuration conf, IMArchiveDB db, string prop )
		{
			string confname = s_nameMap.getString(prop);

			// The value defaults to an empty string, so an element without text sets the property
			// to an empty string.
			string txt = conf.getChild(confname, false).getValue("").getString();
			LookupCapability.cArchive().setProperty(db, prop, txt);
		}
		//
		// Helper methods...
		//
		private DBFeatureConfig getFeature( string feature )
		{
			// Feature components are registered under the feature name plus a -config suffix; for
			// example, log resolves to log-config. A missing component is logged, and null is
			// returned to the caller.
			DBFeatureConfig obj = (DBFeatureConfig)ComponentRegistry.get(feature+"-config");
			if(obj == null)
				log().error("feature not found : "+feature);
			return obj;
		}
		/// <summary>
		/// The three arrays choose which features get an enabled flag, which get whitelist and
		/// blacklist member lists, and which get intragroup group lists.
		/// </summary>
		public void exportFeatureConf(ConfigurationImpl conf, IMArchiveDB db,
			string[] feature, string[] featurelist, string[] intragroupfeature)
		{
			for(int i = 0 ; i < feature.Length ; i++)
			{
				ConfigurationImpl featureconf = new ConfigurationImpl("feature");
				featureconf.setAttribute("type", feature[i]);
	
				featureconf.setAttribute("enabled", getFeature(feature[i]).isEnabled().ToString());
				conf.addChild(featureconf);
			}

			for(int i = 0 ; i < featurelist.Length ; i++)
			{
				ArrayList[] white_and_black = getFeature(featurelist[i]).getAlwaysAndNeverList();
				for(int j = 0; j < white_and_black.Length; j++)
				{

					// The first list is written as the whitelist and any later one as a blacklist;
					// two lists yield one whitelist element and one blacklist element for that
					// feature.
					string blackwhite = (j == 0 ? "whitelist" : "blacklist");
					ConfigurationImpl whiteblackconf = new ConfigurationImpl(blackwhite);
					whiteblackconf.setAttribute("type", featurelist[i]);

					ArrayList ids = white_and_black[j];
					int s = ids.Count;
					for(int k = 0 ; k < s ; k++)
					{
						// Entries are cast to AccountID, so each list must hold only AccountID
						// objects.
						AccountID userkey = (AccountID)ids[k];

						whiteblackconf.addChild(
							(new ConfigurationImpl("member"))
								.addChild(new ConfigurationImpl("protocol").setValue(userkey.getProtocol()))
								.addChild(new ConfigurationImpl("userid").setValue(userkey.getUserid())));
					}

					conf.addChild(whiteblackconf);
				}
			}
	
			for(int i = 0 ; i < intragroupfeature.Length ; i++)
			{
				// Groups are written by name; importFeatureConf maps each name back to the target
				// database's id through m_groupMap.
				string[] groups = getFeature(intragroupfeature[i]).getIntraGroups();

				ConfigurationImpl intragroupconf = new ConfigurationImpl("intragroup");
				intragroupconf.setAttribute("type", intragroupfeature[i]);

				for(int k = 0 ; k < groups.Length ; k++)
				{
					intragroupconf.addChild(
						(new ConfigurationImpl("group"))
							.addChild(new ConfigurationImpl("name").setValue(groups[k])));
				}

				conf.addChild(intragroupconf);
			}
		}
		public void importFriendlyNames( IMArchiveDB db, Configuration conf )
		{
			// Import friendlynames and rename descriptions
			conf = conf.getChild( "friendlynames", false );
			// Without a friendlynames section, no names are touched.
			if(conf == null)
					return;
			
			Configuration[] kids = conf.getChildren( "member" );
			
			for(int i = 0 ; i < kids.Length ; i++)
			{
				importFriendlyName(db, kids[i]);
			}
		}
		public void importFriendlyName( IMArchiveDB db, Configuration conf )
		{
				// These protocol, userid and name elements are the ones exportFriendlyNames writes
				// for each member.
				string protocol = conf.getChild("protocol", false).getValue().getString();
				string userid = conf.getChild("userid", false).getValue().getString();
				string friendlyname = conf.getChild("name", false).getValue().getString();

			AddFriendlyName.add(db, protocol, userid, friendlyname);
		}
		public void exportFriendlyNames( ConfigurationImpl conf, IMArchiveDB db, DBFriendlyName[] obj )
		{
			ConfigurationImpl kid = new ConfigurationImpl("friendlynames");
			conf.addChild(kid);
			// conf is reassigned to the friendlynames element, so each member is nested inside it.
			conf = kid;

			for(int i = 0 ; i < obj.Length ; i++)
			{
				kid = new ConfigurationImpl("member");
				export( obj[i], kid, new string[] { "protocol", "userid", "name" } );
				conf.addChild(kid);
			}
		}

		// helper - since group import needs reversed group names, 
		// this helper is introduced.
		private InitializableHashMap m_groupMap;

		public void importGroups( IMArchiveDB db, Configuration conf )
		{
			// m_groupMap is rebuilt on every call and first filled with every group already in the
			// database. This happens before the groups section is checked, so the map exists for
			// importFeatureConf even when the file has no groups.
			m_groupMap = new InitializableHashMap();
			DBGroup[] objs = db.getGroups(null);
			for(int i = 0 ; i < objs.Length; i++)
			{
				m_groupMap.putInit(objs[i].getName(), objs[i].getID());
			}

			conf = conf.getChild( "groups", false );
			if(conf == null)
					return;
			
			Configuration[] kids = conf.getChildren( "group" );
			
			for(int i = 0 ; i < kids.Length ; i++)
			{
				importGroup(db, kids[i]);
			}
		}
		public void importGroup(IMArchiveDB db, Configuration conf)
		{
			if(conf == null)
					return;

			string groupname = conf.getChild("name", false).getValue().getString();
			int grid = AdminGroupAddCmd.add(db, groupname);
			// A nonzero id means AdminGroupAddCmd created the group, and it is added to the map.
			// Zero is taken to mean the name already exists, and its id comes from the map filled
			// in importGroups.
			if(grid != 0)
			{
				// previously not existing group was created.
				m_groupMap.putInit(groupname, grid);
			}
			else
			{
				grid = m_groupMap.getInt(groupname);
			}

			// Members are attached whether the group was just created or already existed.
			Configuration[] members = conf.getChildren("member");
			for(int i = 0 ; i < members.Length ; i++)
			{
				importGroupMember(db, grid, members[i]);
			}
		}
		public void importGroupMember(IMArchiveDB db, int grid, Configuration conf)
		{
			string protocol = conf.getChild("protocol", false).getValue().getString();
			string userid = conf.getChild("userid", false).getValue().getString();

			// The group id comes from importGroup, so a member is always added to a group resolved
			// there.
			AdminGroupAddMemberCmd.add(db, grid, protocol, userid);
		}

		public void exportGroups( ConfigurationImpl conf, IMArchiveDB db, DBGroup[] obj )
		{
			// Each group element holds its name child followed by one member per user, which is
			// the shape importGroup reads.
			ConfigurationImpl kid = new ConfigurationImpl("groups");
			conf.addChild(kid);
			conf = kid;

			for(int i = 0 ; i < obj.Length ; i++)
			{
				kid = new ConfigurationImpl("group");
				export( obj[i], kid, new string[] { "name" } );
				conf.addChild(kid);

				exportUsers(kid, db, db.getGroupMembers(obj[i].getID(), null));
			}
		}
		public void exportUsers( ConfigurationImpl conf, IMArchiveDB db, DBUser[] obj )
		{
			for(int i = 0 ; i < obj.Length ; i++)
			{
				ConfigurationImpl cc = new ConfigurationImpl("member");
				export( obj[i], cc, new string[] { "protocol", "userid" } );
				conf.addChild(cc);
			}
		}

		/// <summary>
		/// Copies each named property of obj into a child element of the same name and returns
		/// conf, so callers can build and attach an element in one call. importconf performs the
		/// reverse with the same property list.
		/// </summary>
		public ConfigurationImpl export( AppDBObject obj, ConfigurationImpl conf, string[] prop )
		{
			for(int i = 0; i < prop.Length ; i++)
			{
				ConfigurationImpl cc = new ConfigurationImpl(prop[i]);
				cc.setValue(obj.get(prop[i]));
				conf.addChild(cc);
			}

			return conf;
		}
		/// <summary>
		/// Pairs each XML element name with the archive property it carries. exportProperty and
		/// importProperty both look up the map by property name, the second value of each pair, so
		/// the same element name is used in both directions.
		/// </summary>
		private static InitializableHashMap s_nameMap = new InitializableHashMap().enableDoubleMap(true).keyIfNoValue(true)
			.putInit("banned-file-types", "bannedFileEx")
			.putInit("internal-archive-secure", Constants.INT_NOTIFMSG_ARCHIVE_SECURE_NAME)
			.putInit("internal-archive-nosecure", Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME)
			.putInit("internal-noarchive-secure", Constants.INT_NOTIFMSG_NOARCHIVE_SECURE_NAME)
			.putInit("internal-noarchive-nosecure", Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME)
			.putInit("external-archive-nosecure", Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME)
			.putInit("external-noarchive-nosecure", Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME)
			.putInit("external-secureimlink", Constants.EXT_SECUREIMLINK_NAME)
			.putInit("blocked-im", Constants.NOTIFMSG_BLOCKED_NAME)
			.putInit("blocked-msg", Constants.NOTIFMSG_BLOCKED_CONTENT_NAME)
			.putInit("blocked-filetransfer", Constants.FILE_TRANSFER_BLOCKED_NAME)
			.putInit("allowed-ports", Constants.ALLOWED_PROXYD_PORTS_NAME)
			.putInit("banned-ports", Constants.BANNED_PROXYD_PORTS_NAME)
			;
	}
}
