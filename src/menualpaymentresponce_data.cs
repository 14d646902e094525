/// <summary>
/// The manual payment gateway's UPI id and bar code address
/// </summary>
[System.Serializable]
public class menualpaymentresponce_data
{
    public string upi_id;
    public string BarCodeUrl;
}
