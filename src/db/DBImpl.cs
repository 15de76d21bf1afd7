/*
 * Stores objects and their typed links in two files under the component location: a pointer file
 * (pbuf) of fixed-layout link structures and a data file (mbuf) of record bodies. An object's id
 * is the offset of its head long structure, which stores that id again, a pointer into the data
 * file and (type, pointer) pairs. Each pair points to a chain of short structures that list the
 * linked ids. open and close must bracket all other calls, because they allocate the buffers and
 * hold a lock shared by every instance.
 */
using System;
using dorsalin.log;
using dorsalin.util;
using dorsalin.framework;

namespace dorsalin.db
{
	public class DBImpl:LogCapability, DB
	{
		private const System.String VER_SUFFIX = "-1";
		private const System.String PREV_VER_SUFFIX = "";
		
		public DBImpl(bool ronly):this(ronly, VER_SUFFIX)
		{
		}
		
		private bool localEncoding = false;
		
		private DBImpl(bool ronly, System.String verSuffix)
		{
			{
                string location = ComponentRegistry.getLocation();
				
				// Both names use VER_SUFFIX, giving assoc-1.db for the pointer file and data-1.db
				// for the data file.
				ptrFile = location + System.IO.Path.DirectorySeparatorChar + "assoc" + VER_SUFFIX + ".db";
				metaFile = location + System.IO.Path.DirectorySeparatorChar + "data" + VER_SUFFIX + ".db";
				
				this.ronly = ronly;
			}
			
			name = "db";
		}
		
		public System.String getName()
		{
			return name;
		}

		public void  setLocalEncoding(bool localEncoding)
		{
			this.localEncoding = localEncoding;
		}
		public bool isLocalEncoding()
		{
			return localEncoding;
		}
		
		/// <summary>
		/// Returns false only when both files already exist. If just one exists, FileMode.CreateNew
		/// throws, and the catch reports that as a creation failure.
		/// </summary>
		public bool create()
		{
			try
			{
				
				if (System.IO.File.Exists(ptrFile) && System.IO.File.Exists(metaFile))
				{
					return false;
				}
				
				System.IO.FileStream ptrStream = new System.IO.FileStream(this.ptrFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
				System.IO.FileStream metaStream = new System.IO.FileStream(this.metaFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
				
				// Each file starts with a 16-byte zero header, so the first structure appended
				// after it lies at offset 16, the value getRoot returns.
				ptrStream.Write(new byte[16], 0, 16);
			    metaStream.Write(new byte[16], 0, 16);
								
				ptrStream.Close();
				metaStream.Close();
				
				// open returns null when the lock is held elsewhere. The close in the finally
				// block releases the lock even if createRef throws.
				if (open() == null)
					throw new System.Exception("db locked");
				try
				{
					upgradeIfNeedBe();
					createRef();
				}
				finally
				{
					close();
				}
				
				
				return true;
			}
			catch (System.Exception e)
			{
                // Every failure, including "db locked", is logged with its exception and rethrown
                // as a new Exception that carries only this message.
                string msg = "Could not create DB";
                log().error(msg, e);
				throw new System.Exception(msg);
			}
		}
		
		private void  upgradeIfNeedBe()
		{
		}
		
		public DB open()
		{
            // Returns null, leaving the buffers untouched, when m_lock.hold() returns false.
            if (!m_lock.hold())
                return null;
			

            // A second open before close throws instead of replacing the buffers.
            if (pbuf != null || mbuf != null)
            {
                log().warn("db already open");
                throw new System.Exception("db already open");
            }
			
			pbuf = new IOBuffer(ptrFile, ronly);
			mbuf = new IOBuffer(metaFile, ronly);
			
			return this;
		}
		
		public void  close()
		{
			try
			{
				closeInternal();
			}
			finally
			{
				m_lock.release();
			}
		}

		/// <summary>
		/// Each buffer's close is tried separately with its exception ignored, so a failure on one
		/// still lets the other close. Both fields are then nulled so a later open passes its
		/// check.
		/// </summary>
		private void  closeInternal()
		{
			try
			{
				mbuf.close();
			}
			catch (System.Exception)
			{
			}
			
			try
			{
				pbuf.close();
			}
			catch (System.Exception)
			{
			}
			
			mbuf = pbuf = null;
		}
		
		public int getRoot()
		{
			return 16;
		}
		
		/// <summary>
		/// Returns the ids linked under type, leaving out zeroed entries and removed objects. The
		/// result is an empty array when the object has no list for that type.
		/// </summary>
		public int[] getLinks(int id, byte type)
		{
			assertValidID(id);
			
			int ptr = getPtrFromLongStructure(id, type);
			
			if (ptr == 0)
				return new int[0];
			
			return getPtrsFromShortStructure(ptr);
		}
		
		/// <summary>
		/// Does nothing when the object has no list for this type.
		/// </summary>
		public void  removeLink(int id, byte type, int link)
		{
			assertValidID(id);
			
			int ptr = getPtrFromLongStructure(id, type);
			
			if (ptr != 0)
			{
				removeLinkFromShortStrucuture(ptr, link);
			}
		}
		
		/// <summary>
		/// Two passes over the long structure chain: the first sums the counts to size the array,
		/// the second copies each pair's type byte.
		/// </summary>
		public byte[] getLinkTypes(int id)
		{
			assertValidID(id);
			assertStruct(id, true);
			
			int size = 0;
			int structId = id;
			
			do
			{
				assertStruct(structId, true);
				// For a structure at 100, the count byte is at 109 and the 5-byte pairs start at
				// 110. The next-structure pointer sits right after the last pair slot, and only a
				// full structure can have one.
				int linkCount = (0xff & pbuf.position(structId + 1 + 4 + 4).get());
				size += linkCount;
				
				if (linkCount < DBConstants.LONGSTRUCTURE_MAXCOUNT)
					break;
				
				// next structure
				structId = pbuf.position(structId + 1 + 4 + 4 + 1 + (DBConstants.LONGSTRUCTURE_MAXCOUNT * 5)).getInt();
			}
			while (structId != 0);
			
			
			byte[] linktypes = new byte[size];
			size = 0;
			structId = id;
			
			do
			{
				assertStruct(structId, true);
				int linkCount = (0xff & pbuf.position(structId + 1 + 4 + 4).get());
				
				// collect in batch
				for (int i = 0; i < linkCount; i++)
				{
					linktypes[size++] = pbuf.position(structId + 1 + 4 + 4 + 1 + (5 * i)).get();
				}
				
				if (linkCount < DBConstants.LONGSTRUCTURE_MAXCOUNT)
					break;
				
				// next structure
				structId = pbuf.position(structId + 1 + 4 + 4 + 1 + (DBConstants.LONGSTRUCTURE_MAXCOUNT * 5)).getInt();
			}
			while (structId != 0);
			
			return linktypes;
		}
		
		/// <summary>
		/// Matching entries are overwritten with 0 rather than removed, so counts and slots stay
		/// the same. Every occurrence of linkposn in the chain is cleared, and
		/// getPtrsFromShortStructure skips the zeros.
		/// </summary>
		private void  removeLinkFromShortStrucuture(int id, int linkposn)
		{
			int structId = id;
			
			do
			{
				int linkCount = (0xff & pbuf.position(structId + 1).get());
				
				for (int i = 0; i < linkCount; i++)
				{
					// Short structure entry i lies at structId+2+4i. For a structure at 200, entry
					// 3 is at 214.
					int offset = structId + 1 + 1 + (i * 4);
					int refId = pbuf.position(offset).getInt();
					if (refId == linkposn)
					{
						// set it to 0
						pbuf.position(offset).putInt(0);
					}
				}
				
				if (linkCount < DBConstants.SHORTSTRUCTURE_MAXCOUNT)
					return ;
				
				// next structure
				structId = pbuf.position(structId + 1 + 1 + (DBConstants.SHORTSTRUCTURE_MAXCOUNT * 4)).getInt();
			}
			while (structId != 0);
			return ;
		}
		
		/// <summary>
		/// The first pass gives an upper bound by summing the counts along the chain. The second
		/// pass collects only the live entries and then trims the array.
		/// </summary>
		private int[] getPtrsFromShortStructure(int id)
		{
			pbuf.position(id);
			
			int size = 0;
			int structId = id;
			
			do
			{
				assertStruct(structId, false);
				int linkCount = (0xff & pbuf.position(structId + 1).get());
				size += linkCount;
				
				if (linkCount < DBConstants.SHORTSTRUCTURE_MAXCOUNT)
					break;
				
				// next structure
				structId = pbuf.position(structId + 1 + 1 + (DBConstants.SHORTSTRUCTURE_MAXCOUNT * 4)).getInt();
			}
			while (structId != 0);
			
			if (size == 0)
				return new int[0];
			
			int ref_count = 0;
			int[] temp = new int[size];
			
			structId = id;
			
			do
			{
				int linkCount = (0xff & pbuf.position(structId + 1).get());
				
				// collect in batch
				for (int i = 0; i < linkCount; i++)
				{
					int offset = structId + 1 + 1 + (i * 4);
					// An entry counts only if it is non-zero and the referenced object's data
					// pointer at refId+5 is non-zero. This drops entries cleared by removeLink and
					// objects cleared by removeRef.
					int refId = pbuf.position(offset).getInt();
					
					// ungarbage done here.
					if (refId != 0 && pbuf.position(refId + 1 + 4).getInt() != 0)
					{
						temp[ref_count++] = refId;
					}
				}
				
				if (linkCount < DBConstants.SHORTSTRUCTURE_MAXCOUNT)
					break;
				
				// next structure
				structId = pbuf.position(structId + 1 + 1 + (DBConstants.SHORTSTRUCTURE_MAXCOUNT * 4)).getInt();
			}
			while (structId != 0);
			
			// Example: 5 stored entries with 2 filtered out give a 3-element copy. When nothing is
			// filtered, the sized array is returned as is.
			if (temp.Length > ref_count)
			{
				int[] trimmed = new int[ref_count];
				Array.Copy(temp, 0, trimmed, 0, ref_count);
				return trimmed;
			}
			else
			{
				return temp;
			}
		}
		
		/// <summary>
		/// Returns the short structure pointer stored for type, following continuation structures
		/// recursively, or 0 when no pair matches.
		/// </summary>
		private int getPtrFromLongStructure(int id, byte type)
		{
			assertStruct(id, true);
			
			int linkCount = (0xff & pbuf.position(id + 1 + 4 + 4).get());
			
			for (int i = 0; i < linkCount; i++)
			{
				// The count read leaves the position at the first pair, so each pass of the loop
				// reads a type byte, then either reads the matching pointer or skips its 4 bytes.
				byte linkType = pbuf.get();
				
				if (linkType == type)
				{
					return pbuf.getInt();
				}
				
				pbuf.position(pbuf.position() + 4);
			}
			
			// After a full scan the position sits on the next-structure pointer, which only a full
			// structure can have set.
			if (linkCount == DBConstants.LONGSTRUCTURE_MAXCOUNT)
			{
				int structId = pbuf.getInt();
				if (structId != 0)
				{
					return getPtrFromLongStructure(structId, type);
				}
			}
			
			return 0;
		}
		
		
		public int createRef()
		{
			return createLongStructure(0);
		}
		
		/// <summary>
		/// Zeroes the stored id and the data pointer. After that, assertValidID rejects this id and
		/// getPtrsFromShortStructure leaves it out of every link list. The structure's existing
		/// links stay in the file.
		/// </summary>
		public void  removeRef(int id)
		{
			assertValidID(id);
			
			pbuf.position(id + 1);
			pbuf.putInt(0).putInt(0);
		}
		
		/// <summary>
		/// Layout: flag, self id, data pointer, count, LONGSTRUCTURE_MAXCOUNT 5-byte type and pointer pairs,
		/// next pointer, padding.
		/// </summary>
		private int createLongStructure(int previousLinkListNode)
		{
			// New structures are appended at pbuf.size().
			int id = pbuf.size();
			
			pbuf.position(id);
			
			// flag
			pbuf.put((byte)DBConstants.LONGSTRUCTURE_FLAG);
			
			// points to self
			if (previousLinkListNode == 0)
				pbuf.putInt(id);
			else
				pbuf.putInt(previousLinkListNode);
			
			// The data pointer stays 0 until a record is written, and getRObject returns null
			// while it is 0.
			pbuf.putInt(0);
			
			// array size
			pbuf.put((byte) 0);
			
			// 10 bytes
			pbuf.putBytes(new byte[DBConstants.LONGSTRUCTURE_MAXCOUNT * 5]);
			
			// next struct
			pbuf.putInt(0);
			
			pbuf.putBytes(DBConstants.LONGSTRUCTURE_PAD);
			
			return id;
		}
		
		private int createShortStructure()
		{
			int id = pbuf.size();
			
			pbuf.position(id);
			
			// flag
			pbuf.put((byte)DBConstants.SHORTSTRUCTURE_FLAG);
			
			// array size
			pbuf.put((byte) 0);
			
			// 72 bytes
			pbuf.putBytes(new byte[72]);
			
			// next struct
			pbuf.putInt(0);
			
			pbuf.putBytes(DBConstants.SHORTSTRUCTURE_PAD);
			
			return id;
		}
		
		/// <summary>
		/// Appends refval to the first short structure in the chain that has room, creating and
		/// linking a new structure when the last one is full.
		/// </summary>
		private void  addToShortStructure(int ptr, int refval)
		{
			assertStruct(ptr, false);
			
			// assertStruct leaves the position just past the flag byte, so this reads the count.
			// For example, count 3 writes refval at ptr+14 and sets the count to 4.
			int linkCount = (0xff & pbuf.get());
			
			if (linkCount < DBConstants.SHORTSTRUCTURE_MAXCOUNT)
			{
				// insert at end
				pbuf.position(ptr + 1 + 1 + (linkCount * 4)).putInt(refval);
				// update count 
				pbuf.position(ptr + 1).put((byte) (linkCount + 1));
				
				return ;
			}
			
			// Fixed 72 assumes SHORTSTRUCTURE_MAXCOUNT times 4 equals 72, as the readers use SHORTSTRUCTURE_MAXCOUNT.
			int nextStructPtrSpot = ptr + 1 + 1 + 72;
			
			// try next struct 
			int nextStructPtr = pbuf.position(nextStructPtrSpot).getInt();
			
			if (nextStructPtr == 0)
			{
				nextStructPtr = createShortStructure();
				// adjust the pointers
				pbuf.position(nextStructPtrSpot).putInt(nextStructPtr);
			}
			
			addToShortStructure(nextStructPtr, refval);
		}
		
		/// <summary>
		/// Appends a (type, pointer) pair to the first long structure in the chain with room. A new
		/// continuation is created with ptr as its predecessor, so its id field holds ptr instead
		/// of its own offset.
		/// </summary>
		private void  addToLongStructure(int ptr, byte type, int refval)
		{
			assertStruct(ptr, true);
			
			int linkCount = (0xff & pbuf.position(ptr + 1 + 4 + 4).get());
			
			// Example: count 2 puts the type byte at ptr+20 and refval at ptr+21, then sets the
			// count to 3.
			if (linkCount < DBConstants.LONGSTRUCTURE_MAXCOUNT)
			{
				// insert at end
				pbuf.position(ptr + 1 + 4 + 4 + 1 + (linkCount * 5)).put(type);
				pbuf.position(ptr + 1 + 4 + 4 + 1 + (linkCount * 5) + 1).putInt(refval);
				
				// update count 
				pbuf.position(ptr + 1 + 4 + 4).put((byte) (linkCount + 1));
				
				return ;
			}
			
			int nextStructPtrSpot = ptr + 1 + 4 + 4 + 1 + (5 * DBConstants.LONGSTRUCTURE_MAXCOUNT);
			
			// try next struct 
			int nextStructPtr = pbuf.position(nextStructPtrSpot).getInt();
			
			if (nextStructPtr == 0)
			{
				nextStructPtr = createLongStructure(ptr);
				// adjust the pointers
				pbuf.position(nextStructPtrSpot).putInt(nextStructPtr);
			}
			
			addToLongStructure(nextStructPtr, type, refval);
		}
		
	
		public void createLink(int id, byte type, int linkID)
		{
			createLinks(id, type, new int[]{linkID});
		}

		public void createLinks(int id, byte type, int[] linkID)
		{
			// The source id and every target id are checked before anything is written, so an
			// invalid id throws with the pointer file unchanged.
			assertValidID(id);
			
			for (int i = 0; i < linkID.Length; i++)
			{
				assertValidID(linkID[i]);
			}
			
			int ptr = getPtrFromLongStructure(id, type);
			
			// With no list yet for this type, a short structure is created and filled, then
			// registered in the object's long structure. An empty linkID still creates and
			// registers an empty list, and duplicate ids are stored again.
			if (ptr == 0)
			{
				ptr = createShortStructure();
				
				for (int i = 0; i < linkID.Length; i++)
				{
					addToShortStructure(ptr, linkID[i]);
				}
				
				addToLongStructure(id, type, ptr);
			}
			else
			{
				for (int i = 0; i < linkID.Length; i++)
				{
					addToShortStructure(ptr, linkID[i]);
				}
			}
		}
		
		/// <summary>
		/// Reads the flag byte at id and fails through Helper.affirm when it is not the expected
		/// kind. The position is left just past the flag, which addToShortStructure relies on.
		/// </summary>
		private void  assertStruct(int id, bool longStruct)
		{
			pbuf.position(id);

            if (longStruct)
            {
                dorsalin.util.Helper.affirm(pbuf.get() == DBConstants.LONGSTRUCTURE_FLAG, "LongStruct expected in ptrdb at=" + id + ", " + id);
            }
            else
            {
                dorsalin.util.Helper.affirm(pbuf.get() == DBConstants.SHORTSTRUCTURE_FLAG, "ShortStruct expected in ptrdb at=" + id + ", " + id);
            }
		}
		
		/// <summary>
		/// A live head long structure stores its own offset right after the flag, so any other
		/// value means id is not a live object. This includes ids zeroed by removeRef.
		/// </summary>
		private void  assertValidID(int id)
		{
			int idIn = pbuf.position(id + 1).getInt();
			if (id != idIn)
			{
                String info = "invalid identifier " + id + ", " + id;
                log().error(info);
				throw new System.Exception(info);
			}
		}
		
		public DBRObject getRObject(int id)
		{
			assertValidID(id);
			assertStruct(id, true);
			
			int ptr = pbuf.position(id + 1 + 4).getInt();
			
			if (ptr == 0)
			{
				return null;
			}
			
			// The DBRObject is built over mbuf positioned at this object's record.
			mbuf.position(ptr);
			return new DBRObject(mbuf, id, localEncoding);
		}
		
		public DBWObject getWObject(int id)
		{
			assertValidID(id);
			assertStruct(id, true);
			
			// Returns null in read-only mode. Validation still runs first, so an invalid id throws
			// even then.
			if (ronly)
				return null;
			
			return new DBWObject(pbuf, mbuf, id);
		}
		
		public bool isReadOnly()
		{
			return ronly;
		}
		
		public int[] compress()
		{
			return new int[2];
		}

		private IOBuffer pbuf;
		private IOBuffer mbuf;
		
		private bool ronly;
		private System.String ptrFile;
		private System.String metaFile;
		private System.String name;
		
		/// <summary>
		/// Static, so every DBImpl in the process shares one lock: open holds it and close releases
		/// it.
		/// </summary>
		private static Lock m_lock = new Lock();
        
	}
}
