/*
 * Keeps sound effects under string keys, each with a minimum gap in milliseconds. Play starts a
 * sound only when more wall-clock time than its gap has passed since its last play.
 * PlayRandomWarning picks alarm1, alarm2 or alarm3.
 */
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;

namespace LD20_Game
{
    static class SoundManager
    {
        public static Dictionary<string, SoundEffect> Sounds
        {
            get { return sounds; }
        }

        static Dictionary<string, int> delay = new Dictionary<string, int>();
        static Dictionary<string, DateTime> lastPlayed = new Dictionary<string, DateTime>();

        public static void Play(string soundName)
        {
            // An unknown name throws KeyNotFoundException, and lastPlayed only moves when the
            // sound actually plays.
            if ((DateTime.Now - lastPlayed[soundName]).TotalMilliseconds > delay[soundName])
            {
                sounds[soundName].Play();
                lastPlayed[soundName] = DateTime.Now;
            }
        }
        static Random rand = new Random();

        public static void PlayRandomWarning()
        {
            // The upper bound is exclusive, so this gives 1, 2 or 3.
            int random = rand.Next(1, 4);
            Play("alarm" + random);
        }

        static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();

        public static void Add(string name, int gapBetweenPlays, SoundEffect sound)
        {
            delay.Add(name, gapBetweenPlays);
            // Backdating by exactly the gap lets the first Play succeed as soon as any further
            // time has passed.
            lastPlayed.Add(name, DateTime.Now - TimeSpan.FromMilliseconds(gapBetweenPlays));
            Sounds.Add(name, sound);
        }
        public static void Add(string name, SoundEffect sound)
        {
            Add(name, 0, sound);
        }
    }
}
