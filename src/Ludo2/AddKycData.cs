namespace Ludo2
{
    /// <summary>
    /// The KYC request's body: the Aadhaar or PAN details and their pictures in base64
    /// </summary>
    [System.Serializable]
    public class AddKycData
    {
        public string userId;
        public string mobile;
        public string aadharUserName;
        public string aadharNo;
        public string aadharFrontImg;
        public string aadharBackImg;
        public string panUserName;
        public string panNo;
        public string panImg;
    }
}
