namespace tp.BetCoin
{
    /// <summary>
    /// A row of the bet list: the bet amount, the buy-in and the pot limit
    /// </summary>
    [System.Serializable]
    public class boot_data
    {
        public float bm_amount;
        public float bm_startbuyin;
        public float bm_maxpot;
    }
}
