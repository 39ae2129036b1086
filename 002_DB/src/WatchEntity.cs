/*
 * Identifies one watched incoming march or rally by its WatchType and id, and gives such entities
 * an order. Entities of different types sort by WatchType. Two marches are looked up in DB_March
 * and compared by march priority when their march types differ, or by start time when they match.
 * Two rallies are looked up in DB_Rally and compared by wait start time. The records are read
 * again on every comparison, so the order follows the current DB contents.
 */
using System;
using UnityEngine;

/// <summary>
/// As a struct it uses default value equality over m_Type and m_Id, which is what lets it serve as
/// a Dictionary key and an IgnorMap key elsewhere.
/// </summary>
public struct WatchEntity : IComparable<WatchEntity> {
    public WatchType m_Type;
    public long m_Id;

    public WatchEntity(WatchType type, long id) {
        m_Type = type;
        m_Id = id;
    }
    public int CompareTo(WatchEntity compareEntity) {
        if (this.m_Type != compareEntity.m_Type) {
            return this.m_Type.CompareTo(compareEntity.m_Type);
        }

        if (this.m_Type == WatchType.March) {
            DB.MarchData leftMarchData = DB.DBManager.inst.DB_March.Get(this.m_Id);
            DB.MarchData rightMarchData = DB.DBManager.inst.DB_March.Get(compareEntity.m_Id);

            // If either record is missing from the DB, the two compare as equal instead of
            // throwing.
            if (leftMarchData == null || rightMarchData == null) {
                return 0;
            }

            int leftPriority = WatchtowerUtilities.GetMarchPriority(leftMarchData);
            int rightPriority = WatchtowerUtilities.GetMarchPriority(rightMarchData);

            int leftStartTime = leftMarchData.startTime;
            int rightStartTime = rightMarchData.startTime;

            // When the march types match, the earlier start sorts first; for example, start times
            // 100 and 200 give -1.
            if(leftMarchData.type != rightMarchData.type) {
                return leftPriority.CompareTo(rightPriority);
            } else {
                return leftStartTime.CompareTo(rightStartTime);
            }
        } else {
            DB.RallyData leftRallyData = DB.DBManager.inst.DB_Rally.Get(this.m_Id);
            DB.RallyData rightRallyData = DB.DBManager.inst.DB_Rally.Get(compareEntity.m_Id);

            if (leftRallyData == null || rightRallyData == null) {
                return 0;
            }

            int leftStartTime = leftRallyData.waitTimeDuration.startTime;
            int rightStartTime = rightRallyData.waitTimeDuration.startTime;

            return leftStartTime.CompareTo(rightStartTime);
        }
    }
}
