/*
 * Holds three column options that DBColumn reads when it builds SQL. The parameterless constructor
 * leaves all three false, so such a column is rendered not null, with no key and no autoincrement.
 */
namespace MapFinWeb
{
	public class DBFieldFlags
	{
		private bool nullable;
		private bool primaryKey;
		private bool autoIncrement;

		public DBFieldFlags ()
		{
		}

		public DBFieldFlags(bool nullable, bool primaryKey, bool autoIncrement){
			this.nullable = nullable;
			this.primaryKey = primaryKey;
			this.autoIncrement = autoIncrement;
		}

		public bool isNullable(){
			return nullable;
		}
		public bool isPrimaryKey(){
			return primaryKey;
		}
		public bool isAutoIncrement(){
			return autoIncrement;
		}

	}//end class object

}
