/// <summary>
/// One entry of the manual payment gateway's extra data: the UPI id first, then the bar code's address
/// </summary>
[System.Serializable]
public class menualpaymentresponce_
{
    public string value;
}
