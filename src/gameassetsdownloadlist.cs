/// <summary>
/// The downloadable games; a value indexes global_all_scene_manager.assetsbundlelistgameobject
/// (0 is rummy and 1 teen patti, which load through Loadassetsbundle.loadassets_and_wait)
/// </summary>
public enum gameassetsdownloadlist
{
    dragonvstiger = 2,
    andarbahar = 3,
    sevenupdown = 4,
    ludo = 5,
    Aviator = 6,
    Roulette36 = 7,
    Roulette12 = 8,
    Fruit_Cutter = 9,
    car_roulette = 10,
    DreamCatcher = 11,
    FruitLine = 12,
    zhandi = 13
}
