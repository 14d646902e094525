namespace tp
{
    /// <summary>
    /// The player's profile in the server's answer: name, avatar (1-based), stats, settings
    /// (1 on, 0 off) and balance
    /// </summary>
    [System.Serializable]
    public class RegisterUserData
    {
        public string name;
        public int avtarId;
        public int totalGamesPlayed;
        public int won;
        public int loss;
        public int music;
        public int sound;
        public int vibration;
        public float amount;
    }
}
