// Stand-in for the SQLite plug-in's DataTable: the rows of one query's result.
using System.Collections.Generic;

public class DataTable
{
	public List<DataRow> Rows { get; private set; }

	public DataTable()
	{
		Rows = new List<DataRow>();
	}
}
