/// <summary>
/// Declares an Enemy subtype that adds no members of its own.
/// </summary>
public class Skeleton : Enemy
{
}
