using UnityEngine;

public enum PlaybackState
{
    stopped, playing, paused
}
