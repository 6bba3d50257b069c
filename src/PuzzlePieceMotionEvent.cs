/*
 * Packages a change in a puzzle piece's motion as an event: the piece, the kind of change, and
 * optionally a speed and direction.
 */
using UnityEngine;

public class PuzzlePieceMotionEvent : ZGameEvent {
	
	public PuzzlePieceMotionEvent(PuzzlePiece Piece, types t) {
		this.pp = Piece;
		this.type = t;
	}
	
	/// <summary>
	/// Chains to the two-argument constructor; if that constructor is used alone, speed stays 0 and
	/// dir stays Vector3.zero.
	/// </summary>
	public PuzzlePieceMotionEvent(PuzzlePiece Piece, types t, float fSpeed, Vector3 vDir) : this(Piece, t) {
		this.speed = fSpeed;
		this.dir = vDir;
	}
	
	public PuzzlePiece pp {get; private set;}
	public types type {get; private set;}
	public float speed {get; private set;}
	public Vector3 dir {get; private set;}
	
	public enum types {
		stackhit, startMoving, stopMoving, startMovingBS, stopMovingBS
	}
}
