/// <summary>
/// Normal plays a clip from the chain level's bank; Finale marks the explosion that ends a chain.
/// </summary>
public enum ExplosionClipType
{
	Normal,
	Finale,
}
