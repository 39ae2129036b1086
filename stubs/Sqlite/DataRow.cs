// Stand-in for the SQLite plug-in's DataRow: one result row, each column's name to its value.
using System.Collections.Generic;

public class DataRow : Dictionary<string, object>
{
}
