/// <summary>
/// One step of a board fill as the puzzle records it for the collection's batch drops (see
/// CustomCollection.CalcPendingMoveDrops, which counts the traces of a fill).
/// </summary>
public class FillTrace
{
}
