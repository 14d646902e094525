using UnityEngine;
using UnityEngine.UI;

namespace casino_roulette
{
    /// <summary>
    /// The roulette table's screen: where the gain or loss popup starts and where its coins go, the
    /// coin windows (the first shows the fun-mode balance) and the total bet's text
    /// </summary>
    public class TableScreenManager : MonoBehaviour
    {
        public static TableScreenManager instance;

        public GameObject losscoinGenrateTarget;
        public GameObject CoinLoseMoveTarget;
        public GameObject WinCoinTarget;
        public GameObject[] CoinWindows;
        public Text TotalBetAmtTxt;

        void Awake()
        {
            instance = this;
        }
    }
}
