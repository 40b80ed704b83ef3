/// <summary>
/// Something that can be hit; Hit takes no argument and returns nothing.
/// </summary>
public interface IDestructible
{
    void Hit();
}
