/*
 * Keeps a name-to-song table for the whole game. Play looks a song up and hands it to MediaPlayer,
 * which replaces the current song. Add throws on a name already in the table, and Play throws on
 * an unknown name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace LD20_Game
{
    static class MusicManager
    {
        static Dictionary<string, Song> songs = new Dictionary<string, Song>();

        public static Dictionary<string, Song> Songs
        {
            get { return MusicManager.songs; }
        }

        public static void Add(string name, Song song)
        {
            songs.Add(name, song);
        }

        public static void Play(string songName)
        {
            MediaPlayer.Play(songs[songName]);
        }

        public static void StopAllMusic()
        {
            MediaPlayer.Stop();
        }
    }
}
