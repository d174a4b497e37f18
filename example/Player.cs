using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's side of play: runs frames and hands in a player's touches, as a phone would.
/// </summary>
public static class Player {

    public static void Frames(int count) {
        for (int i = 0; i < count; i++) {
            Host.Frame();
        }
    }

    /// <summary>
    /// Seconds of frames at 60 a second.
    /// </summary>
    public static void Wait(float seconds) {
        Frames(Mathf.RoundToInt(seconds * 60));
    }

    public static GameController Game() {
        return Object.FindObjectsOfType<GameController>().FirstOrDefault();
    }

    /// <summary>
    /// The pieces in the hand, left to right.
    /// </summary>
    public static List<TilePlacer> Hand() {
        return Object.FindObjectsOfType<TilePlacer>().OrderBy(placer => placer.initialPosition.x).ToList();
    }

    static TilePlacer Piece(int slot) {
        List<TilePlacer> hand = Hand();
        return slot >= 1 && slot <= hand.Count ? hand[slot - 1] : null;
    }

    static void MoveTo(Vector3 world) {
        Host.MoveMouse(Camera.main.WorldToScreenPoint(world));
    }

    /// <summary>
    /// Presses and releases on the piece without moving, which turns it.
    /// </summary>
    public static bool Tap(int slot) {
        TilePlacer piece = Piece(slot);
        if (piece == null) {
            return false;
        }
        MoveTo(piece.transform.position);
        Host.PressMouse();
        Host.Frame();
        Host.ReleaseMouse();
        Host.Frame();
        Wait(0.5f);
        return true;
    }

    /// <summary>
    /// Presses on the piece's centre, moves it over a few frames until its centre is at (x, y), and
    /// releases.
    /// </summary>
    public static bool Drag(int slot, float x, float y) {
        TilePlacer piece = Piece(slot);
        if (piece == null) {
            return false;
        }
        Vector3 from = piece.transform.position;
        MoveTo(from);
        Host.PressMouse();
        Host.Frame();
        for (int i = 1; i <= 10; i++) {
            MoveTo(Vector3.Lerp(from, new Vector3(x, y, from.z), i / 10f));
            Host.Frame();
        }
        Host.ReleaseMouse();
        Host.Frame();
        return true;
    }

    /// <summary>
    /// Runs frames until a scoring pass is over, and in the tutorial until its next step is laid.
    /// </summary>
    public static void Settle() {
        Wait(0.5f);
        GameController game = Game();
        bool pass = false;
        for (int i = 0; i < 1800 && game != null && game.state != GameController.STATE.USER && game.state != GameController.STATE.LOSE; i++) {
            pass = true;
            Host.Frame();
        }
        if (pass && game.tutorialController != null && game.state == GameController.STATE.USER) {
            Wait(2.1f);
        }
    }
}
