/*
 * Names a table and its columns, and builds CREATE TABLE from each column's fragment with commas
 * between them and none after the last. MySQLiteOpenHelper also uses the name as the database
 * name.
 */
using System;

namespace MapFinWeb
{
	public class DBSchema
	{
		private String name;
		private DBColumn[] columns;

		public DBSchema (string name, DBColumn[] columns)
		{
			this.columns = columns;
			this.name = name;
		}

		public String getCreateString(){
			String str = "CREATE TABLE " + name + "(";
			for (int i=0;i<columns.Length;i++){
				str += columns[i].getCreateString();
				if (i!=(columns.Length-1))
					str+=",";
			}
			str+=");";
			return str;
		}

		public String getName(){
			return name;
		}
		
		public DBColumn[] getColumns(){
			return columns;
		}
		


	}//end class
}
