/*
 * Builds the ropes and climbers for a puzzle level from level data and keeps both lists. BuildAll
 * must run first. It resets the rope list and builds one rope per intro spot. It then resets the
 * climber list and builds each climber, which links to the first rope in its column. Each rope is
 * moved up its column to the topmost on-board spot before it is placed.
 */
using UnityEngine;
using System.Collections.Generic;


public class ClimberManager  {

	public List<Climber> climbers;
	public List<ClimberRope> ropes;

	public List<Climber> BuildAll(PuzzleLevel.ClimberIntroData climberIntroData, List<PuzzleLevel.ClimberData> climberDataList ) {
		ropes = new List<ClimberRope>();
		if (climberIntroData.m_IntroSpots != null) {
			foreach (PuzzleLevel.ClimberIntroSpot spot in climberIntroData.m_IntroSpots) {
				BuildRope(spot);
			}
		}
		climbers = new List<Climber>();
		// With null or empty climber data the new empty list comes back, and the ropes have still
		// been built.
		if (climberDataList == null || climberDataList.Count == 0) return climbers;
		foreach (PuzzleLevel.ClimberData data in climberDataList) {
			Climber climber = BuildClimber(new CRPair(data.m_Bottom), data.m_Character);
			climber.AddToBoard(false);
		}
		return climbers;
	}

	public Climber BuildClimber(CRPair crBottom, CharacterType character) {
		GameObject ornate = Game.Get.levelSetPrefabs.getPrefab(CommonLevelSetRes.ePrefabTypes.Climber, false);
		GameObject climberObj = Prefabber.Build(ornate, Puzzle.get.transform, true, false);
		if (character != CharacterType.NOCHARACTER) {
			FriendBuilder fb = climberObj.GetComponentInChildren<FriendBuilder>();
			fb.m_CutsceneCharacterType = character;
		}
		Climber climber = climberObj.GetComponent<Climber>();
		ClimberRope rope = null;
		// Matching is by column only, so if no rope shares the column the climber gets a null
		// rope.
		foreach (ClimberRope r in ropes) {
			if (crBottom.col == r.coords.col) {
				rope = r;
				break;
			}
		}
		climber.Setup(crBottom, rope);
		climbers.Add(climber);
		return climber;
	}

	private ClimberRope BuildRope(PuzzleLevel.ClimberIntroSpot introSpot) {
		CommonLevelSetRes.ePrefabTypes ePrefabTypes = CommonLevelSetRes.ePrefabTypes.ClimberRope;
		GameObject ornate = Game.Get.levelSetPrefabs.getPrefab(ePrefabTypes, false);
		GameObject ropeObj = Prefabber.Build(ornate, Puzzle.get.transform, true, false);
		ClimberRope rope = ropeObj.GetComponent<ClimberRope>();
		rope.SetLength(introSpot.m_RopeLength);

		CRPair crBottom = new CRPair(introSpot.m_Coords);
		CRPair relativeTop = CRPair.GetRelative(CRPair.eRelatives.top);
		BoardSpot top = Puzzle.get.GetBoardSpot(crBottom + relativeTop);
		// Steps up one spot at a time while the spot above exists and is on the board, so a rope
		// listed at row 5 of an open column ends on that column's top spot.
		while(top != null && !top.offBoard){
			crBottom += relativeTop;
			top = Puzzle.get.GetBoardSpot(crBottom + relativeTop);
		}		

		rope.transform.localPosition = Puzzle.get.GetBoardSpot(crBottom).localPosition;
		rope.coords = crBottom;
		ropes.Add(rope);
		return rope;
	}
}
