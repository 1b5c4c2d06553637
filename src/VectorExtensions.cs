using System.Globalization;
using UnityEngine;

namespace UnityExtensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Reads back a vector written by Vector4.ToString, "(x, y, z, w)", with '.' decimals
        /// whatever the current culture; fewer parts leave the rest at 0.
        /// </summary>
        public static Vector4 ParseVector(string text)
        {
            string[] parts = text.Trim('(', ')', ' ').Split(',');
            Vector4 vector = Vector4.zero;
            for (int i = 0; i < Mathf.Min(parts.Length, 4); i++)
            {
                vector[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return vector;
        }
    }
}
