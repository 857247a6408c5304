/*
 * Checks whether a string contains an http or https address by regular expression, and removes a
 * stored account for a URL and user through FenroDorSites before resetting its rank. Both methods
 * catch any exception and log its message at the exceptions level; validation then returns false,
 * and removal simply stops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using SeldaTra;


namespace OfficeConnectUI
{
    class Account
    {
        public bool IsValidatedURL(string pstrURL)
        {
            Regex regexURL = new Regex("((https?):((//)|(\\\\\\\\))+[\\w\\d:#@%/;$()~_?\\+-=\\\\\\.&]+)");

            try
            {
                // A null URL makes IsMatch throw, which the catch below turns into false.
                if (regexURL.IsMatch(pstrURL) == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception excErrorMsg)
            {
                SeldaTra.Helper.WriteToLogFile("Account class.IsValidatedURL" + excErrorMsg.Message, SeldaTra.LoggingLevel.Exceptions);
                return false;
            }


        }
        public void RemoveAccount(string pstrURL, string pstrUserId)
        {
            Site objSite = new Site();
            FenroDorSites odwebsite = new FenroDorSites();
            try
            {
                // ResetRank runs only if RemoveAccount returns without throwing.
                odwebsite.RemoveAccount(pstrURL, pstrUserId);
                odwebsite.ResetRank();
            }
            catch (Exception excErrorMsg)
            {
                SeldaTra.Helper.WriteToLogFile("Account class.RemoveAccount" + excErrorMsg.Message, SeldaTra.LoggingLevel.Exceptions);

            }
        }
    }

}
