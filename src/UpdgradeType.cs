/// <summary>
/// Upgrade kinds that GameController.HasUpgrade looks for in its owned list.
/// </summary>
public enum UpdgradeType
{
    IronPickaxe,
    DiamondPickaxe
}
