/*
 * Presents a timer quest in the UI. The quest record is looked up once and cached. Refresh turns
 * the running job's remaining time into a fill fraction and a formatted countdown, and leaves both
 * empty when no job exists.
 */
using DB;

public class AllianceQuestUIPresent : BasePresent
{
    private TimerQuestData data;


    public override int QuestIconType
    {
        get
        {
            return 1;
        }
    }

    protected TimerQuestData Data
    {
        get
        {
            if (data == null)
            {
                data = DBManager.inst.DB_Local_TimerQuest.Get(QuestID);
            }
            return data;
        }
    }
    public bool NeedUpgardeBar
    {
        get
        {
            return Data.jobId > 0;
        }
    }
    protected JobHandle Job
    {
        get
        {
            return JobManager.Instance.GetJob(Data.jobId);
        }
    }
    public override void Refresh()
    {
        ProgressValue = 0f;
        ProgressContent = string.Empty;
        if (Job != null)
        {
            // Example: 30 seconds left of a 120-second job gives 1 - 30/120 = 0.75.
            ProgressValue = 1 - (float)(Job.LeftTime()) / (float)(Job.Duration());
            ProgressContent = Utils.FormatTime(Job.LeftTime(), false);
        }
    }

}
