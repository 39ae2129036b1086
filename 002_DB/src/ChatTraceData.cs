/*
 * Carries extra context for a chat message as a flat ArrayList: index 0 holds the trace type,
 * index 1 the speaker flag, and any further values start at index 2. The type and isSpeaker
 * setters write into that list, InsertData rebuilds it, Encode hands it out for sending and Decode
 * adopts a received one. The getters read the payload by position, counted from index 2.
 */
using UnityEngine;
using System;
using System.Collections;

//追踪数据，用来描述客户端发送消息的环境，根据环境不同要有不同的追踪数据
public class ChatTraceData
{
    public const int TRACE_TYPE_INDEX = 0;
    public const int TRACE_SPEAKER_FLAG_INDEX = 1;
    public const int TRACE_PRE_INDEX = 2;
    public enum TraceType
    {
        Empty = 0,          //空类型，不含任何追踪数据
        WarReport_Attack,
        WarReport_BeAttack,
        WarReport_Rally,
        WarReport_BeRally,
        WarReport_Scout,
        Item,
        Forge,
        AllianceAdimMessage,
        Knight_Start,
        Rally,
        Trade
    }

    private bool _isSpeaker;
    private TraceType _type;

    /// <summary>
    /// Capacity 2 fits the header, and the constructor fills it with Empty and false so that
    /// indexes 0 and 1 exist before any setter writes to them.
    /// </summary>
    public ArrayList datas = new ArrayList(TRACE_PRE_INDEX);
    public ChatTraceData()
    {
        datas.Clear();
        datas.Add(TraceType.Empty);
        datas.Add(false);
    }

    public bool isSpeaker
    {
        set
        {
            if (datas.Count > 0)
            {
                datas[TRACE_SPEAKER_FLAG_INDEX] = value;
                _isSpeaker = value;
            }          
        }

        get
        {
            return _isSpeaker;
        }
    }

    public TraceType type
    {
        get { return _type; }
        set
        {
            _type = value;

            if (datas.Count > 0)
            {
                datas[0] = _type;
            }
            else
            {
                datas.Add(_type);
            }
        }
    }

    public bool containeData
    {
        get { return type != TraceType.Empty; }
    }

    /// <summary>
    /// Adopts the received list itself as datas and re-reads the type and speaker flag from it; a
    /// null argument changes nothing.
    /// </summary>
    public void Decode(object orgData)
    {
        if (orgData != null)
        {
            datas = orgData as ArrayList;
            _type = TraceType.Empty;
            if (datas != null)
            {
                if (datas.Count > TRACE_TYPE_INDEX && datas[TRACE_TYPE_INDEX] != null)
                {
                    // Enum.Parse accepts a name or a number, so both Item and 6 give
                    // TraceType.Item.
                    _type = (TraceType) Enum.Parse(typeof (TraceType), datas[TRACE_TYPE_INDEX].ToString());
                }
                else
                {
                    _type = TraceType.Empty;
                }
                if (datas.Count > TRACE_SPEAKER_FLAG_INDEX && datas[TRACE_SPEAKER_FLAG_INDEX] != null)
                {
                    // A flag that does not parse as True or False sets _isSpeaker to false.
                    bool.TryParse(datas[TRACE_SPEAKER_FLAG_INDEX].ToString(),out _isSpeaker);
                }
                else
                {
                    _isSpeaker = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public ArrayList Encode()
    {
        return datas;
    }

    /// <summary>
    /// Rebuilds the list with the current type and speaker flag first, then the given strings; a
    /// null array adds none.
    /// </summary>
    public void InsertData(string[] newDatas)
    {
        datas.Clear();
        datas.Add(type);
        datas.Add(isSpeaker);
        for (int i = 0; newDatas != null && i < newDatas.Length; ++i)
        {
            datas.Add(newDatas[i]);
        }
    }

    /// <summary>
    /// Indexes are relative to the payload, so GetData(0) reads datas[2].
    /// </summary>
    public object GetData(int index)
    {
        if (index + TRACE_PRE_INDEX < datas.Count)
        {
            return datas[index + TRACE_PRE_INDEX];
        }
        return null;
    }
    /// <summary>
    /// Returns 0 when the index is out of range or the value is not an integer; for [Item, false,
    /// 42], GetInt(0) is 42 and GetInt(1) is 0.
    /// </summary>
    public int GetInt(int index)
    {
        int temp = 0;
        if (index + TRACE_PRE_INDEX < datas.Count && int.TryParse(datas[index + TRACE_PRE_INDEX].ToString(), out temp))
        {
            return temp;
        }
        return temp;
    }
    public long GetLong(int index)
    {
        long temp = 0;
        if (index + TRACE_PRE_INDEX < datas.Count && long.TryParse(datas[index + TRACE_PRE_INDEX].ToString(), out temp))
        {
            return temp;
        }
        return temp;
    }
    public string GetString(int index)
    {
        string temp = string.Empty;
        if (index + TRACE_PRE_INDEX < datas.Count)
        {
            return datas[index + TRACE_PRE_INDEX].ToString();
        }
        return temp;
    }
    /// <summary>
    /// Lists entries from index 1, so the speaker flag and the payload appear after the type.
    /// </summary>
    public string ShowInfo()
    {
        string log = "Type : " + _type.ToString() + " -- ";
        if (datas != null && datas.Count > 0)
        {
            for (int i = TRACE_SPEAKER_FLAG_INDEX; i < datas.Count; ++i)
            {
                log += string.Empty + i + ":" + datas[i]+", ";
            }
        }

        return log;
    }
}
