using UnityEngine;

namespace Example
{
    /// <summary>The fruit-cutting game: its menu (scene 1), which holds the withdraw panel.</summary>
    public static partial class SceneTable
    {
        static partial void AddFruitGameScenes()
        {
            Add(FruitGame, "FruitMenu", 1, new[] { typeof(GlobalGameManager), typeof(fruit_dagger.MenuManager), typeof(fruit_dagger.withdrow_request) }, FruitMenu);
        }

        /// <summary>The withdraw panel's UPI toggle switches the fields; its message panel starts hidden.</summary>
        static void FruitMenu(SceneBuild b)
        {
            fruit_dagger.withdrow_request withdraw = b.Get<fruit_dagger.withdrow_request>();
            withdraw.upi.onValueChanged.AddListener(on => withdraw.upi_behavior());
            withdraw.error_pnl.SetActive(false);
        }
    }
}
