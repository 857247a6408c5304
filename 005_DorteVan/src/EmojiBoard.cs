/*
 * Builds a popup emoji picker. The constructor binds six string lists to six list views, then
 * fills each list by looking up a fixed set of emoji in Constants.EMOJITABLE by its blackimage
 * column and keeping the matching colorimage value. Picking an item in a list view maps its
 * colorimage back to the table row, raises EmojiSelectedEvent with that row's blackimage text, and
 * then clears the selection. A mouse-up on the tab control raises the same event with an empty
 * message, and a left click on the grid closes the popup.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DorteVan
{
    public partial class EmojiBoard : Popup
    {
        /// <summary>
        /// Carries the blackimage text of a chosen emoji, or an empty message from the tab control
        /// handler, and is raised only when a subscriber is attached.
        /// </summary>
        public event NotifyEmojiSelectedEvent EmojiSelectedEvent;

        /// <summary>
        /// Category lists of colorimage values, each used as the ItemsSource of one list view and
        /// filled by one LoadLists method.
        /// </summary>
        List<string> NATURE = new List<string>();
        List<string> OBJECTS = new List<string>();
        List<string> PEOPLE = new List<string>();
        List<string> PLACES = new List<string>();
        List<string> SYMBOLS = new List<string>();
        List<string> FOOD = new List<string>();

        public EmojiBoard()
        {
            try
            {
                InitializeComponent();
                // Assigns the list objects as ItemsSource; the loaders that follow add items to
                // these same list objects.
                CreateEmojiPanel();

                // Each loader fills one list on its own, but an exception in any loader skips
                // every loader after it, and the exception is only logged.
                LoadListsPeople();
                LoadListsNature();
                LoadListsFood();
                LoadListsPlace();
                LoadListsSymbol();
                LoadListsNumber();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard.cs EmojiBoard :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Fills OBJECTS, using the same lookup that each LoadLists method repeats for its own
        /// list.
        /// </summary>
        private void LoadListsNumber()
        {
            String emoji = @"⁉,‼,❓,❔,❕,❗,☑,✅,✔,❌,❎,➕,➖,✖,➗,⚾,©,®,™,🌏,🗻,🗼,🗽,🗾,🗿,➰,➿,⤴,⤵,⬛,⬜,〰,〽,💠,💡,💢,💣,💤,💥,💦,💧,💨,💩,💪,💫,💬,💮,💯,💰,💱,💲,💳,💴,💵,💸,💹,🔙,🔚,🔛,🔜,🔝,↔,↕,↖,↗,↘,↙,↩,↪,➡,⬅,⬆,⬇,🔲,🔳,🔴,🔵,🔶,🔷,🔸,🔹,▪,▫,▶,◀,◻,◼,◽,◾,🔟,ℹ,🔞,Ⓜ,⚪,⚫,🉐,🉑,㊗,㊙,🅰,🅱,🅾,🆎,🆑,🆒,🆓,🆔,🆕,🆖,🆗,🆘,🆙,🆚,🈁,🈂,🈚,🈯,🈲,🈳,🈴,🈵,🈶,🈷,🈸,🈹,🈺,🔃,🔊,🔋,🔌,🔍,🔎,🔏,🔐,🔑,🔒,🔓,🔔,🔖,🔗,�,�,�,🔠,🔡,🔢,🔣,🔤,🔺,🔻,🔼,🔽,⌚,⌛,⏩,⏪,⏫,⏬,⏰,⏳,♈,♉,♊,♋,♌,♍,♎,♏,♐,♑,♒,♓,⛎,,📝,📞,📟,📠,📡,📢,📣,📤,📥,📦,📧,📨,📩,📪,📫,📮,📰,📱,📲,📳,📴,📶,🔥,🔦,🔧,🔨,🔩,🔫,🔮,🔯,🔱,👑,👒,👓,👔,👕,👖,👗,👘,👙,👚,👛,👜,👝,👞,👟,👠,👡,👢,👣,💺,💻,💼,💽,💾,💿,📀,📁,📂,📃,📄,📅,📆,📇,📈,📉,📊,📋,📌,📍,📎,�,�,�,�,📑,📐,📒,📓,📔,📕,📖,📗,📘,📙,📚,📛,📜,☎,✂,✉,✏,✒,🕐,🕑,🕒,🕓,🕔,🕕,🕖,🕗,🕘,🕙,🕚,🕛";
            // Splitting on commas with no trimming means each piece must match the blackimage
            // column text exactly.
            string[] items = emoji.Split(',');
            foreach (string color in items)
            {
                // get colorimage based on color
                DataRow[] dr = Constants.EMOJITABLE.Select("blackimage = '" + color + "'");
                // Only the first matching row is read, and an emoji with no row in the table is
                // skipped.
                if (dr.Count() > 0)
                {
                    string colorimage = dr[0]["colorimage"].ToString();
                    string blackimage = dr[0]["blackimage"].ToString();
                    // This re-check uses string.Equals, which is ordinal and case-sensitive, while
                    // DataTable.Select follows the table's CaseSensitive setting, so only exact
                    // matches are added.
                    if (blackimage.Equals(color))
                    {
                        // For example, if "☑" has a row whose blackimage is "☑", that row's
                        // colorimage is appended here, so the list keeps the order of the source
                        // string.
                        OBJECTS.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// Fills SYMBOLS.
        /// </summary>
        private void LoadListsSymbol()
        {
            string emoji = @"⛅,🌀,🌁,🌂,🌃,🌄,🌅,🌆,🌇,🌈,🌉,🌊,🌋,🌌,🌑,🌓,🌔,🌕,🌙,🌛,🌟,🌠,☀,☁,☔,⛄,✨,✳,✴,❄,❇,⭐,🐌,🐍,🐎,🐑,🐒,🐔,🐗,🐘,🐙,🐚,🐛,🐜,🐝,🐞,🐟,🐠,🐡,🐢,🐣,🐤,🐥,🐦,🐧,🐨,🐩,🐫,🐬,🐭,🐮,🐯,🐰,🐱,🐲,🐳,🐴,🐵,🐶,🐷,🐸,🐹,🐺,🐻,🐼,🐽,🐾,😸,😹,😺,😻,😼,😽,😾,😿,🙀,🌰,🌱,🌴,🌵,🌷,🌸,🌹,🌺,🌻,🌼,🌽,🌾,🌿,🍀,🍁,🍂,🍃,🍄,♻";
            string[] items = emoji.Split(',');
            foreach (string color in items)
            {
                // get colorimage based on color
                DataRow[] dr = Constants.EMOJITABLE.Select("blackimage = '" + color + "'");
                if (dr.Count() > 0)
                {
                    string colorimage = dr[0]["colorimage"].ToString();
                    string blackimage = dr[0]["blackimage"].ToString();
                    if (blackimage.Equals(color))
                    {
                        SYMBOLS.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// Fills PLACES.
        /// </summary>
        private void LoadListsPlace()
        {
            string emoji = @"✈,🚀,🚃,🚄,🚅,🚇,🚉,🚌,🚏,🚑,🚒,🚓,🚕,🚗,🚙,🚚,🚢,🚤,🚥,🚧,🚨,⛔,🅿,⭕,🔰,🚩,🚪,🚫,🚬,🚭,🚲,🚶,🚹,🚺,🚻,🚼,🚽,🚾,🛀,♿,⚠,⚡,🏠,🏡,🏢,🏣,🏥,🏦,🏧,🏨,🏩,🏪,🏫,🏬,🏭,🏮,🏯,🏰,♨,⚓";
            string[] items = emoji.Split(',');
            foreach (string color in items)
            {
                // get colorimage based on color
                DataRow[] dr = Constants.EMOJITABLE.Select("blackimage = '" + color + "'");
                if (dr.Count() > 0)
                {
                    string colorimage = dr[0]["colorimage"].ToString();
                    string blackimage = dr[0]["blackimage"].ToString();
                    if (blackimage.Equals(color))
                    {
                        PLACES.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// Fills FOOD.
        /// </summary>
        private void LoadListsFood()
        {
            string emoji = @"🍕,🍔,🍖,🍗,🍘,🍙,🍚,🍛,🍜,🍝,🍞,🍟,🍠,🍡,🍢,🍣,🍤,🍥,🍦,🍧,🍨,🍩,🍪,🍫,🍬,🍭,🍮,🍯,🍰,🍱,🍲,🍳,🔪,🍴,🍵,🍶,🍷,🍸,🍹,🍺,🍻,☕,🍅,🍆,🍇,🍈,🍉,🍊,🍌,🍍,🍎,🍏,🍑,🍒,🍓";
            string[] items = emoji.Split(',');
            foreach (string color in items)
            {
                // get colorimage based on color
                DataRow[] dr = Constants.EMOJITABLE.Select("blackimage = '" + color + "'");
                if (dr.Count() > 0)
                {
                    string colorimage = dr[0]["colorimage"].ToString();
                    string blackimage = dr[0]["blackimage"].ToString();
                    if (blackimage.Equals(color))
                    {
                        FOOD.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// Fills NATURE.
        /// </summary>
        private void LoadListsNature()
        {
            string emoji = @"🎈,🎀,🎁,🎂,🎃,🎄,🎅,🎆,🎇,🎉,🎊,🎌,🎍,🎎,🎏,🎋,🎐,🎑,🎒,🎓,💋,💌,💍,💎,💏,💐,💑,💒,👸,👹,👺,👻,👼,👽,👾,👿,💀,🎽,🎾,🎿,🏀,🏁,🏂,🏃,🏄,🏆,🏈,🏊,⚽,⚾,💄,💅,💆,💇,💈,💉,💊,🃏,🎠,🎡,🎢,🎣,🎤,🎥,🎦,🎧,🎨,🎩,🎪,🎫,🎬,🎭,🎮,🎯,🎰,🎱,🎲,🎳,🎴,🀄,🎵,🎶,🎷,🎸,🎹,🎺,🎻,🎼,📷,📹,📺,📻,📼,♠,♣,♥,♦";
            string[] items = emoji.Split(',');
            foreach (string color in items)
            {
                // get colorimage based on color
                DataRow[] dr = Constants.EMOJITABLE.Select("blackimage = '" + color + "'");
                if (dr.Count() > 0)
                {
                    string colorimage = dr[0]["colorimage"].ToString();
                    string blackimage = dr[0]["blackimage"].ToString();
                    if (blackimage.Equals(color))
                    {
                        NATURE.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// Fills PEOPLE; an emoji that appears twice in the string, such as "💖", has its colorimage
        /// added twice.
        /// </summary>
        private void LoadListsPeople()
        {
            string emoji = @"😃,😊,😞,😉,😁,😂,😄,😅,😆,😇,😈,😋,😌,😍,😎,😏,😐,😒,😓,😔,😖,😘,😚,😜,😝,😠,😡,😢,😣,😤,😥,😨,😩,😪,😫,😭,😰,😱,😲,😳,😵,😶,😷,☺,☹,👀,👂,👃,👄,👅,👆,👇,👈,👉,👊,👋,👌,👍,👎,👏,👐,🙈,🙉,🙊,🙅,🙆,🙇,🙋,🙌,🙍,🙎,🙏,☝,✊,✋,✌,❤,💓,💔,💕,💖,💗,💘,💙,💚,💛,💜,💝,💞,💟,💖,💗,💘,👤,👦,👧,👨,👩,👪,👫,👮,👯,👰,👱,👲,👳,👴,👵,👶,👷,💁,💂,💃";
            string[] items = emoji.Split(',');
            foreach (string color in items)
            {
                // get colorimage based on color
                DataRow[] dr = Constants.EMOJITABLE.Select("blackimage = '" + color + "'");
                if (dr.Count() > 0)
                {
                    string colorimage = dr[0]["colorimage"].ToString();
                    string blackimage = dr[0]["blackimage"].ToString();
                    if (blackimage.Equals(color))
                    {
                        PEOPLE.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// The binding order decides which tab shows which category: the first view shows PEOPLE
        /// and the sixth shows OBJECTS.
        /// </summary>
        private void CreateEmojiPanel()
        {
            EmojisListView1.ItemsSource = PEOPLE;
            EmojisListView2.ItemsSource = NATURE;
            EmojisListView3.ItemsSource = FOOD;
            EmojisListView4.ItemsSource = PLACES;
            EmojisListView5.ItemsSource = SYMBOLS;
            EmojisListView6.ItemsSource = OBJECTS;
        }

        /// <summary>
        /// Collects the colorimage of every row, in table order, with no category filter.
        /// </summary>
        private IEnumerable<string> GetEmotions()
        {
            try
            {
                List<string> emojiCollection = new List<string>();
                DataRow[] dr = Constants.EMOJITABLE.Select();
                foreach (DataRow item in dr)
                {
                    emojiCollection.Add(item["colorimage"].ToString());
                }
                return emojiCollection;
            }
            catch (Exception)
            {
            }
            // Reached only when reading the table threw; the exception is swallowed without
            // logging.
            return null;

        }

        private void EmojisListView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Clearing the selection below raises SelectionChanged again with no added items,
                // and this guard ignores that second call.
                if (e.AddedItems.Count > 0 && !String.IsNullOrEmpty(e.AddedItems[0].ToString()))
                {
                    if (EmojiSelectedEvent != null)
                    {
                        // Will notify EmojiBoard object back ActionMessageHandler
                        DataRow[] dr = GetSelectedEmoji(e.AddedItems[0].ToString());
                        // dr is null when GetSelectedEmoji caught an exception; no event is raised
                        // then or when no row matches.
                        if (dr != null && dr.Count() > 0)
                        {
                            EmojiSelectedEventArgs emojiSelectedEventArgs = new EmojiSelectedEventArgs()
                            {
                                EmojiSelectedMessage = dr[0]["blackimage"].ToString(),
                            };
                            // The list shows colorimage values, but subscribers receive the row's
                            // blackimage text.
                            EmojiSelectedEvent(this, emojiSelectedEventArgs);
                        }
                    }

                    // Resetting to -1 lets the same emoji be picked again, because
                    // SelectionChanged fires only when the selection changes. The reset runs even
                    // without a subscriber.
                    var listbox = sender as ListView;
                    if (listbox != null)
                        listbox.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard.cs EmojisListView1_SelectionChanged :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Finds rows whose colorimage equals token and returns null if Select throws, after
        /// logging the error. A null token becomes an empty string, and each single quote is
        /// doubled so it stays inside the filter literal; for example, a'b gives the filter
        /// colorimage = 'a''b'.
        /// </summary>
        private DataRow[] GetSelectedEmoji(string token)
        {
            DataRow[] dr = null;
            try
            {
                dr = Constants.EMOJITABLE.Select("colorimage = '" + (token ?? string.Empty).Replace("'", "''") + "'");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard.cs GetSelectedEmoji :: " + ex.Message, LoggingLevel.Error);
            }
            return dr;
        }

        /// <summary>
        /// Any left mouse press on the grid closes the popup without raising an event.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.IsOpen = false;
        }

        /// <summary>
        /// Raises the event with an empty message, so subscribers can tell this case apart from a
        /// real pick.
        /// </summary>
        private void EmojisTabControl_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (EmojiSelectedEvent != null)
                {
                    // Will notify EmojiBoard object back ActionMessageHandler
                    EmojiSelectedEventArgs emojiSelectedEventArgs = new EmojiSelectedEventArgs()
                    {
                        EmojiSelectedMessage = "",
                    };
                    EmojiSelectedEvent(this, emojiSelectedEventArgs);
                }
                // When the sender is not a ListView, the cast gives null and the selection reset
                // is skipped.
                var listbox = sender as ListView;
                if (listbox != null)
                    listbox.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard.cs EmojisTabControl_OnMouseLeftButtonUp :: " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
