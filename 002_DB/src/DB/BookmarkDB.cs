using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's bookmarks keyed by coordinate. onDataUpdated follows a new or changed bookmark,
	/// onDataReomve a removed one (after it left the table).
	/// </summary>
	public class BookmarkDB
	{
		public event Action<Bookmark> onDataUpdated;
		public event Action<Bookmark> onDataReomve;

		public Dictionary<Coordinate, Bookmark> data = new Dictionary<Coordinate, Bookmark>();

		bool Update(object orgData, long updateTime)
		{
			Coordinate location = Bookmark.GetCoordinate(orgData);
			Bookmark bookmark;
			bool known = data.TryGetValue(location, out bookmark);
			if (!known)
				bookmark = new Bookmark();
			if (!bookmark.Decode(orgData, updateTime))
				return false;
			if (!known)
				data.Add(location, bookmark);
			if (onDataUpdated != null)
				onDataUpdated(bookmark);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		public Bookmark Get(Coordinate location)
		{
			Bookmark bookmark;
			data.TryGetValue(location, out bookmark);
			return bookmark;
		}

		bool Remove(Coordinate location, long updateTime)
		{
			Bookmark bookmark;
			if (!data.TryGetValue(location, out bookmark) || !bookmark.CheckUpdateTime(updateTime))
				return false;
			data.Remove(location);
			if (onDataReomve != null)
				onDataReomve(bookmark);
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "k", "x" and "y".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Remove(Bookmark.GetCoordinate(list[i]), updateTime);
		}
	}
}
