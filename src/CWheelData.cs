/// <summary>
/// One sector of the fortune wheel as the server gives it: the reward, its chance in percent and
/// the sector's position on the wheel.
/// </summary>
public class CWheelData
{
    public int Reward;
    public int Percent;
    public int Index;

    public CWheelData(int _Reward, int _Percent, int _Index)
    {
        Reward = _Reward;
        Percent = _Percent;
        Index = _Index;
    }
}
