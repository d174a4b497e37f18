// Stand-in for the Unity engine's renderer, audio source and UI text/button: just enough for the game's scripts to run here.
using System;
using System.Globalization;

namespace UnityEngine {
    public class Renderer : Component { public bool enabled = true; }

    // Plays nothing: prints "♪ <object name>" instead.
    public class AudioSource : Behaviour {
        public float volume = 1, pitch = 1;
        public bool isPlaying { get; private set; }
        public void Play() => Say("");
        public void PlayDelayed(float delay) => Say($" (after {F(delay)} s)");
        public void Stop() => isPlaying = false;
        void Say(string tail) {
            isPlaying = true;
            Console.WriteLine("♪ " + name + (pitch != 1 ? $" (pitch {F(pitch)})" : "") + tail);
        }
        static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour { public string text = ""; public Color color = Color.white; }
    public class Button : Behaviour { }
}
