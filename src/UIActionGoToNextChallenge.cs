/*
 * Execute opens the hearts popup when the player is out of lives; otherwise it selects the highest
 * reached level, starts its quest and requests the puzzle state.
 */
using System.Collections;

public class UIActionGoToNextChallenge : UIAction {
    public override IEnumerator Execute() {
        Game game = Game.Get;
        var life = game.progressTracking.life;
        if (life.outOfLives) {
            Map.Get.showHeartsPopup(true, Map.EOutOfLivesFlowSource.Unknown);
        } else {
            game.SetSelected(game.progressTracking.maxLevel.levelInfo);
            game.selected.DoQuest();
            game.RequestPuzzleState(null);
        }
        yield break;
    }
}
