using System;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's bookmarks keyed by coordinate. onDataUpdated follows a new or changed bookmark,
	/// onDataReomve a removed one (after it left the table).
	/// </summary>
	public class BookmarkDB : KeyedDB<Coordinate, Bookmark>
	{
		public event Action<Bookmark> onDataUpdated;
		public event Action<Bookmark> onDataReomve;

		public Dictionary<Coordinate, Bookmark> data
		{
			get { return _datas; }
		}

		/// <summary>
		/// A row holds "k", "x" and "y".
		/// </summary>
		protected override Coordinate KeyOf(object orgData)
		{
			return Bookmark.GetCoordinate(orgData);
		}

		protected override bool Decode(Bookmark bookmark, object orgData, long updateTime)
		{
			return bookmark.Decode(orgData, updateTime);
		}

		protected override void OnSet(Coordinate location, Bookmark bookmark, bool created)
		{
			if (onDataUpdated != null)
				onDataUpdated(bookmark);
		}

		protected override void OnRemoved(Coordinate location, Bookmark bookmark)
		{
			if (onDataReomve != null)
				onDataReomve(bookmark);
		}
	}
}
