using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace casino_roulette
{
    /// <summary>
    /// The bets laid on the roulette table: each chip laid (on the spot it names by its parent) with
    /// its amount, the chips shown elsewhere on the table, and the balance's text
    /// </summary>
    public class MakeBet : MonoBehaviour
    {
        public static MakeBet instance;

        public List<GameObject> Addedlist = new List<GameObject>();
        public List<int> amountlist = new List<int>();
        public List<GameObject> coinInOther = new List<GameObject>();
        public Text coinTxt;

        void Awake()
        {
            instance = this;
        }
    }
}
