/*
 * Describes one table column (its name, SQLite type and flags) and renders its piece of a CREATE
 * TABLE statement, which DBSchema joins. A null flags argument becomes a default DBFieldFlags, so
 * every flag reads false and the column comes out "not null".
 */
using System;

namespace MapFinWeb
{
	public class DBColumn
	{

		public enum DataType
		{
			NULL, INTEGER, TEXT, REAL, BLOB
		}

		private String name;
		private DataType type;
		private DBFieldFlags flags;

		public DBColumn (String name, DataType type, DBFieldFlags flags)
		{
			if (flags == null) // A little sugar to handle unused flags
				flags = new DBFieldFlags ();
			this.name = name;
			this.type = type;
			this.flags = flags;
		}

		/**
	 * Returns the SQL command as string
	 */
		public String getCreateString ()
		{
			// Example: name "id", INTEGER, primary key and autoincrement, not nullable gives "id
			// INTEGER primary key  autoincrement  not null ".
			String str = name + " " + type.ToString() + (flags.isPrimaryKey() ? " primary key " : "")
					+ (flags.isAutoIncrement() ? " autoincrement " : "")
					+ (flags.isNullable() ? " null " : " not null ");
			return str;
		}

		//getters
		public String getName ()
		{
			return name;
		}

		public DataType getType ()
		{
			return type;
		}

		public DBFieldFlags getFlags(){
			return flags;
		}
	}//end class
}
