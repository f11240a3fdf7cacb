// Stand-in for the game's TaleWorlds.* API, written from this module's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Localization;

namespace TaleWorlds.Library
{
    public struct Color
    {
    }

    public struct Vec2
    {
        public Vec2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }

        public float Distance(Vec2 other)
        {
            return (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }
    }

    public static class Extensions
    {
        private static readonly Random Random = new Random();

        public static T GetRandomElementInefficiently<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list.Count == 0 ? default(T) : list[Random.Next(list.Count)];
        }
    }

    public class InformationMessage
    {
        public InformationMessage(string information)
        {
            Information = information;
        }

        /// <summary>
        /// The colour is dropped here, while the game shows the message in that colour.
        /// </summary>
        public InformationMessage(string information, Color color) : this(information)
        {
        }

        public string Information { get; }
    }

    /// <summary>
    /// The game's message log; here it is standard output.
    /// </summary>
    public static class InformationManager
    {
        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }

        public static void AddQuickInformation(TextObject message, int extraTimeInMs, Core.BasicCharacterObject announcerCharacter, string soundEventPath)
        {
            Console.WriteLine(message.ToString());
        }
    }
}
