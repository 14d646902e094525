namespace tp
{
    /// <summary>
    /// The server's answer with the player's profile (to a sign-up or a details update): the
    /// success flag and the profile itself
    /// </summary>
    [System.Serializable]
    public class RegisterData
    {
        public bool success;
        public RegisterUserData data;
    }
}
