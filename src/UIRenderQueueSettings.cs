/*
 * Render-queue values for UI elements; PuzzleBankButton and PuzzleCoinStore share 6500.
 */
using UnityEngine;

public static class UIRenderQueueSettings
{
    public const int ReceiptValidationFailed = 10000;
    public const int SystemDialog = 7000;
    public const int PuzzleBankButton = 6500;
    public const int PuzzleAddLives = 6000;
    public const int PuzzleCoinStore = 6500;
    public const int MapDailyRewardsKey = 5000;
}
