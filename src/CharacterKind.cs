/// <summary>
/// Dogs with their own unlock rule; Tongsuri is the one a Facebook link unlocks.
/// </summary>
public enum CharacterKind
{
	Tongsuri = 2,
}
