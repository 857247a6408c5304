/*
 * Turns chat message text into WPF flow content, replacing smiley codes with inline images and
 * address-like words with clickable hyperlinks. Text is padded around line breaks and split on
 * spaces. Each token is scanned against MainFrame.smileyMapping, the gaps between matched codes
 * become text segments, and the sorted segments are emitted as Image, Hyperlink or Run inlines
 * into one Paragraph. Entry points either append to a caller's Paragraph or set a new Paragraph as
 * the whole Document of a RichTextBox, then report the emoji count to the owner control the
 * constructor received. Most steps log exceptions and return whatever was built so far.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Instances keep per-call state in fields: the target box, the running emoji count and the
    /// last token's analysis.
    /// </summary>
    public class Send_Receive_TextHelper
    {
        /// <summary>
        /// Owner controls: each constructor sets at most one of these, and CheckEmoji copies the
        /// emoji count to it.
        /// </summary>
        UC_ChatReceiveMessageControl uC_ChatReceiveMessageControl;
        UC_ChatSendMessageControl uC_ChatSendMessageControl;

        /// <summary>
        /// Message whose body GetData renders.
        /// </summary>
        MessageData Receivemessage;

        /// <summary>
        /// Box whose Document is replaced by CheckEmoji.
        /// </summary>
        RichTextBox txtReceiveBlock;
        /// <summary>
        /// When true, links are drawn white and switch to blue while hovered.
        /// </summary>
        bool Send = false;
        /// <summary>
        /// Rebuilt for every token, so after GetParaGraph it holds only the last token's segments.
        /// </summary>
        public List<EmojiAnalysis> listCountEmoji;
        /// <summary>
        /// Reset at the start of each GetParaGraph call.
        /// </summary>
        int emojiTotal;
        /// <summary>
        /// Width and height of emoji images: 18 with an owner control, 16 with the default
        /// constructor.
        /// </summary>
        int imageHeight = 18;

        public Send_Receive_TextHelper(UC_ChatReceiveMessageControl uC_ChatReceiveMessageControl, MessageData Receivemessage, RichTextBox txtReceiveBlock, bool Send)
        {
            this.uC_ChatReceiveMessageControl = uC_ChatReceiveMessageControl;
            this.Receivemessage = Receivemessage;
            this.txtReceiveBlock = txtReceiveBlock;
            this.Send = Send;
            imageHeight = 18;
        }
        public Send_Receive_TextHelper(UC_ChatSendMessageControl uC_ChatReceiveMessageControl, MessageData Receivemessage, RichTextBox txtReceiveBlock, bool Send)
        {
            this.uC_ChatSendMessageControl = uC_ChatReceiveMessageControl;
            this.Receivemessage = Receivemessage;
            this.txtReceiveBlock = txtReceiveBlock;
            this.Send = Send;
            imageHeight = 18;
        }
        UC_MessageNotificationBalloon uC_MessageNotificationBalloon;
        string strBodyMessage;
        RichTextBox rtbNotificationBody;
        bool p;

        /// <summary>
        /// Send is not assigned here and stays false, so links in the balloon get default styling
        /// and no hover handlers.
        /// </summary>
        public Send_Receive_TextHelper(UC_MessageNotificationBalloon uC_MessageNotificationBalloon,MessageData strBodyMessage, RichTextBox rtbNotificationBody, bool p)
        {
            this.uC_MessageNotificationBalloon = uC_MessageNotificationBalloon;
            this.Receivemessage = strBodyMessage;
            this.txtReceiveBlock = rtbNotificationBody;
            this.imageHeight = 18;
        }
        /// <summary>
        /// Has no owner control, so CheckEmoji reports the count nowhere.
        /// </summary>
        public Send_Receive_TextHelper()
        {
            txtReceiveBlock = new RichTextBox();
            imageHeight = 16;
        }
        /// <summary>
        /// Appends to the caller's paragraph instead of creating one, so earlier content stays; no
        /// RichTextBox is touched, though emojiTotal is still updated.
        /// </summary>
        internal Paragraph GetMessageWithEmoji(String msg, Paragraph para)
        {
            try
            {
                string tempSentence = msg;

                // Padding each line break with spaces makes it a token of its own after Split('
                // '). If the text contains any "\r\n", only those pairs are padded and a lone "\n"
                // elsewhere stays inside its word.
                if (tempSentence.Contains("\r\n"))
                {
                    tempSentence = tempSentence.Replace("\r\n", " " + "\r\n" + " ");
                }
                else if (tempSentence.Contains("\n"))
                {
                    tempSentence = tempSentence.Replace("\n", " " + "\n" + " ");
                }

                // Example: "hi\r\nyou" becomes "hi \r\n you" and splits into "hi", "\r\n", "you".
                // Consecutive spaces give empty tokens, each later rendered as a single-space Run.
                string[] tokens = tempSentence.Split(' ');

                para = GetParaGraph(tokens, para);

            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMessageWithEmoji Ex_" + e.Message);
            }
            return para;

        }

        /// <summary>
        /// Makes box the helper's target, so later CheckEmoji calls also write to it.
        /// </summary>
        internal RichTextBox GetMessageWithEmoji(String msg, RichTextBox box)
        {
            try
            {
                this.txtReceiveBlock = box;
                string tempSentence = msg;

                Paragraph para = new Paragraph();

                if (tempSentence.Contains("\r\n"))
                {
                    tempSentence = tempSentence.Replace("\r\n", " " + "\r\n" + " ");
                }
                else if (tempSentence.Contains("\n"))
                {
                    tempSentence = tempSentence.Replace("\n", " " + "\n" + " ");
                }

                string[] tokens = tempSentence.Split(' ');
                this.txtReceiveBlock = CheckEmoji(tokens,para);
              
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMessageWithEmoji Ex_" + e.Message);
            }
            return this.txtReceiveBlock;

        }
        /// <summary>
        /// Renders the constructor's message into the stored box. Returns null when anything
        /// throws, for example when no message or body was supplied.
        /// </summary>
        internal RichTextBox GetData()
        {
            try
            {
                string tempSentence = Receivemessage.body;

                Paragraph para = new Paragraph();

                if (tempSentence.Contains("\r\n"))
                {
                    tempSentence = tempSentence.Replace("\r\n", " " + "\r\n" + " ");
                }
                else if (tempSentence.Contains("\n"))
                {
                    tempSentence = tempSentence.Replace("\n", " " + "\n" + " ");
                }

                string[] tokens = tempSentence.Split(' ');
                return CheckEmoji(tokens, para);



            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl LookUp Ex_" + e.Message);
            }
            return null;
        }
        /// <summary>
        /// The paragraph is built first so emojiTotal is final before it is copied out. Only the
        /// first non-null owner receives the count, checked in the order receive, send, balloon.
        /// </summary>
        private RichTextBox CheckEmoji(string[] tokens, Paragraph para)
        {

            try
            {
                para = GetParaGraph(tokens, para);
                // A new FlowDocument holding only this paragraph replaces any earlier content of
                // the box.
                txtReceiveBlock.Document = new FlowDocument(para);
                if (uC_ChatReceiveMessageControl != null)
                    uC_ChatReceiveMessageControl.emojiCount = emojiTotal;
                else if (uC_ChatSendMessageControl != null)
                    uC_ChatSendMessageControl.emojiCount = emojiTotal;
                else if (uC_MessageNotificationBalloon != null)
                    uC_MessageNotificationBalloon.emojiCount = emojiTotal;

            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckEmoji Ex_" + e.Message);
            }
            return txtReceiveBlock;
        }

        /// <summary>
        /// emojiTotal counts emoji entries across all tokens of this call, including entries whose
        /// image URI is null and so add no Image.
        /// </summary>
        private Paragraph GetParaGraph(string[] tokens, Paragraph para)
        {
            try
            {
                emojiTotal = 0;
                for (int i = 0; i < tokens.Length; i++)
                {
                    listCountEmoji = new List<EmojiAnalysis>();
                    listCountEmoji = GetEmojiAnalysis(tokens[i], listCountEmoji);

                    if (listCountEmoji != null && listCountEmoji.Count > 0)
                    {
                        // The second sort interleaves the text segments that
                        // GetEmojiAnalysisWithChar appends at the end of the list with the emoji
                        // entries.
                        listCountEmoji.Sort();
                        listCountEmoji = GetEmojiAnalysisWithChar(listCountEmoji, tokens[i]);
                        listCountEmoji.Sort();
                        foreach (var item in listCountEmoji)
                        {
                            if (item.emoji)
                            {
                                emojiTotal++;
                                if (item.colorEmoji != null)
                                {
                                    Image imgnew = new Image();
                                    // colorEmoji must be an absolute URI. Otherwise the
                                    // constructor throws and the outer catch returns the paragraph
                                    // without the remaining tokens.
                                    imgnew.Source = new BitmapImage(new Uri(item.colorEmoji, UriKind.Absolute));

                                    imgnew.VerticalAlignment = VerticalAlignment.Bottom;
                                    imgnew.Stretch = System.Windows.Media.Stretch.Uniform;
                                    // Square image sized by imageHeight; bottom alignment plus a
                                    // 2-unit bottom margin lifts it slightly off the line's bottom
                                    // edge.
                                    imgnew.Width = imgnew.Height = imageHeight;
                                    imgnew.Margin = new Thickness(0, 0, 0, 2);

                                    para.Inlines.Add(imgnew);
                                }
                            }
                            else
                            {
                                para = CreateText(item.text, para);
                            }
                        }
                    }
                    else
                    {
                        // Tokens without any code, line-break tokens included, go to CreateText
                        // whole.
                        para = CreateText(tokens[i], para);
                    }
                }

            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetParaGraph Ex_" + e.Message);
                return para;
            }
            return para;

        }
        private Paragraph CreateText(string token, Paragraph para)
        {
            Run itemRun = null;
            try
            {
                string strRegex = @"((www\.|(http|https|ftp|news|file)+\:\/\/)[&#95;.a-z0-9-]+\.[a-z0-9\/&#95;:@=.+?,##%&~-]*[^.|\'|\# |!|\(|?|,| |>|<|;|\)])";
                Regex re = new Regex(strRegex, RegexOptions.IgnoreCase);
                // Tokens holding a line break stay plain text even if they contain an address.
                if (re.IsMatch(token) && !token.Contains('\n') && !token.Contains('\r'))
                {
                    string strUrl = token;
                    if (strUrl.IndexOf("http") != 0)
                    {
                        strUrl = "http://" + strUrl;
                    }

                    try
                    {
                        itemRun = new Run(token);
                        Hyperlink hyperl = new Hyperlink(itemRun) { NavigateUri = new Uri(strUrl, UriKind.RelativeOrAbsolute) };
                        // The click handler reads the address from DataContext, not from
                        // NavigateUri.
                        hyperl.DataContext = strUrl;

                        if (Send)
                        {
                            hyperl.Foreground = Brushes.White;
                            hyperl.MouseEnter += hyperl_MouseEnter;
                            hyperl.MouseLeave += hyperl_MouseLeave;
                        }

                        hyperl.Click += hyperl_Click;
                        
                        para.Inlines.Add(hyperl);
                        // Text Runs carry their own trailing space; the link gets a separate space
                        // Run so words stay separated the same way.
                        para.Inlines.Add(new Run(" "));
                    }
                    catch (Exception w)
                    {
                        // A token whose address cannot form a Uri falls back to plain text.
                        Run itmCom = CreateTextComponent(token);
                        para.Inlines.Add(itmCom);
                    }

                }
                else
                {
                    itemRun = CreateTextComponent(token);
                    para.Inlines.Add(itemRun);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CreateText Ex_" + e.Message);

            }
            return para;
        }
        #region Hyperlink events
        /// <summary>
        /// common event for both chatbox and Notification Box hyperlink events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void hyperl_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Hyperlink hyperLink = sender as Hyperlink;
                if (hyperLink != null)
                {
                    string pathtoBeOpened = hyperLink.DataContext as string;
                    Uri webAddress;
                    // Only absolute http or https addresses reach Process.Start, which opens them
                    // with the system's default handler. Anything else is ignored.
                    if (!string.IsNullOrEmpty(pathtoBeOpened)
                        && Uri.TryCreate(pathtoBeOpened, UriKind.Absolute, out webAddress)
                        && (webAddress.Scheme == Uri.UriSchemeHttp || webAddress.Scheme == Uri.UriSchemeHttps))
                        Process.Start(webAddress.AbsoluteUri);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Helper hyperl_Click" + ex.Message);
            }

        }
        /// <summary>
        /// Mouse hover event for the hyperlink hover inChat box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void hyperl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Attached only in CreateText's Send branch, where the sender is a Hyperlink; hovering
            // turns it blue.
            Hyperlink hyperLink = sender as Hyperlink;
            hyperLink.Foreground = Brushes.Blue;
        }
        /// <summary>
        /// Mouse hover leav event for the hyperlink hover inChat box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void hyperl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the white used for sent-message links.
            Hyperlink hyperLink = sender as Hyperlink;
            hyperLink.Foreground = Brushes.White;
        }
        #endregion
        /// <summary>
        /// Adds a non-emoji segment for each stretch of the token around emoji matches. For
        /// "hi:)yo" with ":)" at 2 (length 2), covered indices are [2,3]. At i=0, "hi" is added at
        /// position 0 and i jumps to 1. Indices 2 and 3 are removed from the list. At i=4 none are
        /// left, so "yo" is taken and i becomes 6, which is also its stored position. Sorting
        /// yields hi, emoji, yo.
        /// </summary>
        private List<EmojiAnalysis> GetEmojiAnalysisWithChar(List<EmojiAnalysis> listCountEmoji_Temp, string tokens)
        {
            try
            {
                //Get all Emoji Index
                var listCountEmoji = listCountEmoji_Temp;

                List<int> coveredIndex = GetAllCoveredIndex(listCountEmoji);
                coveredIndex.Sort();
                

                char[] c = tokens.Trim().ToCharArray();
                for (int i = 0; i < c.Length; i++)
                {

                    // coveredIndex is sorted and consumed from the front, so after removals its
                    // first element is the next covered index.
                    if (coveredIndex.Contains(i))
                    {
                        coveredIndex.Remove(i);
                        continue;
                    }

                    string TextToBeAdded = string.Empty;
                    if (coveredIndex.Count > 0)
                    {
                        int indexTemp = i;
                        TextToBeAdded = tokens.Substring(indexTemp, coveredIndex[0] - indexTemp);

                    }
                    else
                    {
                        TextToBeAdded = tokens.Substring(i);
                        // Setting i before the entry is created gives the trailing segment the
                        // token length as its position, which places it after every emoji when
                        // sorted.
                        i = c.Length;
                    }

                    // ASCII encoding turns each non-ASCII char into '?' (63), so a segment made of
                    // one such char, or a lone '?', is dropped. Longer segments are kept whatever
                    // their content.
                    byte[] b = Encoding.ASCII.GetBytes(TextToBeAdded);
                    System.Console.WriteLine(b);
                    if (b[0] != 63 || b.Length > 1)
                    {
                        var newEmoji = new EmojiAnalysis(i, TextToBeAdded, false);
                        listCountEmoji.Add(newEmoji);
                        // Jumps to just before the next emoji start so that the loop's i++ lands
                        // on it.
                        if (coveredIndex.Count > 0)
                            i = coveredIndex[0] - 1;
                    }
                }



            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetEmojiAnalysisWithChar Ex_" + e.Message);
            }
            // Same list object as the input, now holding both emoji and text entries.
            return listCountEmoji_Temp;
        }
        /// <summary>
        /// Expands each emoji into the indices it spans: position 2 with positionCapture 3 gives 2,
        /// 3, 4. Overlapping matches add the same index more than once.
        /// </summary>
        private List<int> GetAllCoveredIndex(List<EmojiAnalysis> listCountEmoji_Temp)
        {
            var coveredIndex = new List<int>();
            try
            {
                //Get covered Index
                foreach (var item in listCountEmoji_Temp)
                {
                    coveredIndex.Add(item.position);
                    if (item.positionCapture > 1)
                    {
                        for (int k = item.position + 1; k < item.position + item.positionCapture; k++)
                        {
                            coveredIndex.Add(k);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetAllCoveredIndex Ex_" + e.Message);
            }
            return coveredIndex;
        }
        private List<EmojiAnalysis> GetEmojiAnalysis(string tokens, List<EmojiAnalysis> listCountEmoji)
        {
            try
            {
                // The incoming list is replaced, not added to.
                listCountEmoji = new List<EmojiAnalysis>();
                // Each mapping is split on '='. Field 0 is the code searched for, field 2 the
                // image URI, and field 1 is not read. An entry with fewer than three fields
                // throws, and the catch returns only the matches found before it.
                foreach (var item in MainFrame.smileyMapping)
                {
                    string[] mapping = item.Split('=');
                    string code = mapping[0];
                    string colorEmoji = mapping[2];
                    if (tokens.Contains(code))
                    {
                        // Codes are checked independently, so a code contained in a longer code
                        // yields entries for both at overlapping positions.
                        IEnumerable<int> positions = GetPositions(tokens, code);
                        foreach (int index in positions)
                        {
                            EmojiAnalysis t_EmojiPublic = new EmojiAnalysis(index, colorEmoji, code, code.ToCharArray().Length, true);
                            listCountEmoji.Add(t_EmojiPublic);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetEmojiAnalysis Ex_" + e.Message);
            }
            return listCountEmoji;
        }
        /// <summary>
        /// Regex.Matches finds non-overlapping occurrences from left to right: "aa" in "aaa" gives
        /// only index 0. The Select is lazy, so indices are produced when the caller enumerates the
        /// result.
        /// </summary>
        public IEnumerable<int> GetPositions(string source, string searchString)
        {
            List<int> positionList = new List<int>();
            try
            {

                // searchString is matched literally. If matching fails, an empty sequence is
                // returned.
                Regex r = new Regex(Regex.Escape(searchString));
                var matches = r.Matches(source);
                return matches.Cast<Match>().Select(m => m.Index);
            }

            catch (Exception e)
            {

            }
            return positionList;


        }

        #region Helper Functions
        /// <summary>
        /// Returns a new instance of text component followed by a space
        /// </summary>
        /// <param name="text">The contact Text</param>
        public static Run CreateTextComponent(string text)
        {
            // The appended space restores the separator that the callers' Split(' ') removed.
            return new Run() { BaselineAlignment = BaselineAlignment.Top, Text = text + " " };
        }

        /// <summary>
        /// Returns a new instance of text component followed by a space
        /// </summary>
        /// <param name="text">The contact Text</param>
        /// <param name="colorBrush">text foreground color</param>
        /// <param name="fontSize">fontSize of the Text</param>
        /// <param name="fweight">text fontWeight</param>
        public static Run CreateTextComponent(string text, Brush colorBrush, int fontSize, FontWeight fweight)
        {
            // Adds the same trailing space as the single-argument overload, plus the given color,
            // size and weight.
            return new Run() { BaselineAlignment = BaselineAlignment.Top, Text = text + " ", Foreground = colorBrush, FontSize = fontSize, FontWeight = fweight };
        }
        #endregion
    }


}
