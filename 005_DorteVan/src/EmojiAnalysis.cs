/*
 * Holds one piece of analysed message content at a character position. The piece is either an
 * emoji match, with a colour form, a black form and a capture position, or a plain text run.
 * Pieces compare by position, so a list of them can be sorted into reading order.
 */
using System;

namespace DorteVan
{
    public class EmojiAnalysis : IComparable<EmojiAnalysis>
    {
        public int position;
        public int positionCapture;
        public string colorEmoji;
        public string blackEmoji;
        public bool emoji;
        public string text;

        /// <summary>
        /// Emoji form: text stays null.
        /// </summary>
        public EmojiAnalysis(int position, string colorEmoji, string blackEmoji, int positionCapture, bool emoji)
        {
            this.position = position;
            this.colorEmoji = colorEmoji;
            this.blackEmoji = blackEmoji;
            this.positionCapture = positionCapture;
            this.emoji = emoji;
        }

        /// <summary>
        /// Text form: both emoji strings stay null and positionCapture stays 0.
        /// </summary>
        public EmojiAnalysis(int position, string text, bool emoji)
        {
            this.position = position;
            this.text = text;
            this.emoji = emoji;
        }

        /// <summary>
        /// Orders by position only, ascending. Equal positions compare as 0, and List.Sort is not
        /// stable, so their order after sorting is not fixed.
        /// </summary>
        public int CompareTo(EmojiAnalysis b)
        {
            return this.position.CompareTo(b.position);
        }

    }
}
