/*
 * Execute selects the highest reached level and opens the map's viral gate popup.
 */
using System.Collections;

public class UIActionGoToGate : UIAction {

    public override IEnumerator Execute()
    {
        Game game = Game.Get;

        game.SetSelected(game.progressTracking.maxLevel.levelInfo);

        Map.Get.ShowViralGatePopup();

        yield break;
    }
}
