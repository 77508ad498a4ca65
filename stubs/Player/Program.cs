// The host's part, what Unity's player and the game's scene do: one GameObject with the Game
// component, then frames until Application.Quit; the process exits with Quit's code. Frames keep
// to real time, but for -autotest, which runs them as fast as it can in simulated time.
using System.Threading;
using LoversQuarrel;
using UnityEngine;

new GameObject("Game").AddComponent<Game>();
bool fast = AutoPilot.Requested;
while (!Engine.QuitRequested)
{
    Engine.Frame();
    if (!fast) Thread.Sleep(1000 / 60);
}
return Engine.ExitCode;
