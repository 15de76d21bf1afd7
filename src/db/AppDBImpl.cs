/*
 * Base for application databases that each wrap one DB. It opens the DB when built and passes
 * naming, removal, compression and closing on to it.
 */
using System;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
public abstract class AppDBImpl : LogCapability, AppDB
{
    protected DB db;
    
    public abstract AppDBObject getDBObject(int id);
    
    public AppDBImpl(DB db)
    {
        this.db=db;
        // If open() throws, the finally block closes the DB before the exception leaves the
        // constructor.
        bool success=false;
        try 
        {
            db.open();
            success=true;
        }
        finally 
        {
            if (!success) db.close();
        }    
    }
    
    public String getName()
    {
        return db.getName();
    }
    
    public void remove(int id)
    {
        db.removeRef(id);
    }
    
    public int[] compress()
    {
        return db.compress();
    }
    
    public void close()
    {
        db.close();
    }
    
    public DB getDB()
    {
        return db;
    }    
}
}
