/// <summary>
/// Ore kinds; their values 0 and 1 index OreLootVfx's sprite array.
/// </summary>
public enum OreType
{
    Iron,
    Diamond
}
