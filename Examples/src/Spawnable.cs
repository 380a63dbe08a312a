/// <summary>
/// The prefabs PrefabManager can spawn.
/// </summary>
public enum Spawnable
{
    CollectEffect,
    BlueLight,
    RedLight,
    YellowLight,
    HitFX,
    TurretBullet,
    Explosion,
    Splash,
    Fire,
    Coin,
    HitMarker,
    HydrantSpray,
    CarSmoke,
    CollectText,
    Leaves,
    MarketStuff
}
