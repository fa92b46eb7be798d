/// <summary>
/// An entry that can be picked by weighted chance (EdUtils.GetWeightedRandomIndex / Item).
/// </summary>
public interface IProbabilityItem
{
    float PercentageChance { get; }
}
