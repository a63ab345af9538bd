/// <summary>
/// Hooks that ObjectPool calls when it hands an object out and when it takes it back.
/// </summary>
public interface IReusable
{
    void OnSpawn();

    void OnUnspawn();
}
