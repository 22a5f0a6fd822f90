/// <summary>
/// A span of time in UTC ticks; endTime 0 means it has no end.
/// </summary>
public class TimeInterval
{
    public long beginTime;
    public long endTime;

    public TimeInterval()
    {
    }

    public TimeInterval(long beginTime, long endTime)
    {
        this.beginTime = beginTime;
        this.endTime = endTime;
    }
}
