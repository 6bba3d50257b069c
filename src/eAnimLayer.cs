// The animation components a piece carries, each on its own child so they can play at once.
public enum eAnimLayer
{
	eBasic_Animations,
	eProcedural_Animations,
	eEffect_Animations,
}
