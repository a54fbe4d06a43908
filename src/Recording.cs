/*
 * Holds one recorded run: player and hook frame lists, both created empty, plus playback flags, a
 * player color and a trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class Recording {
    public List<PlayerFrame> playerFrames;
    public List<HookFrame> hookFrames;
    public bool stop;
    public bool loop;
    public bool playedOnce;
    public Color playerColor;
    public NPCTrigger trigger;
    public Recording() {
        playerFrames = new List<PlayerFrame>();
        hookFrames = new List<HookFrame>();
    }
}
