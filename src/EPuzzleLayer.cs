/// <summary>
/// Nine puzzle layers numbered from zero in declaration order, with UnderBoard first and Particles
/// last.
/// </summary>
public enum EPuzzleLayer
{
	UnderBoard,
	Frosting,
	Ice,
	ConveyorBelt,
	Piece,
	ConveyorArrow,
	Blocker,
	Case,
    Particles,
}
