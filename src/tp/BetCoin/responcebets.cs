using System.Collections.Generic;

namespace tp.BetCoin
{
    /// <summary>
    /// The server's bet list: one row per bet amount
    /// </summary>
    [System.Serializable]
    public class responcebets
    {
        public bool status;
        public List<boot_data> result;
    }
}
