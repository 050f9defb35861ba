// Stand-in for the Tilt Five glasses and wand SDK, plain code written for this project: no glasses or wand are attached here.
using UnityEngine;

namespace TiltFive
{
    public enum ControllerIndex { Right }

    public enum PlayerIndex { One }

    [System.Serializable]
    public class GlassesSettings
    {
        /// <summary>The camera the glasses' head pose drives; null until one is set.</summary>
        public Camera headPoseCamera;
    }

    [System.Serializable]
    public class GameBoardSettings
    {
        public Transform currentGameBoard;
    }

    public class TiltFiveManager : MonoBehaviour
    {
        public GlassesSettings glassesSettings = new GlassesSettings();
        public GameBoardSettings gameBoardSettings = new GameBoardSettings();
    }

    public static class Input
    {
        /// <summary>No wand is connected: false, with the tilt at zero.</summary>
        public static bool TryGetStickTilt(out Vector2 stickTilt, ControllerIndex controllerIndex = ControllerIndex.Right, PlayerIndex playerIndex = PlayerIndex.One)
        {
            stickTilt = Vector2.zero;
            return false;
        }
    }
}
