/*
 * Static finance helpers that spell an amount in English words, estimate the days between two
 * month-and-year points, convert line amounts by a rate ratio and total them, test whether a
 * document still has incomplete header rows, and collect closing error messages in a typed list.
 * The two CovNumToWord overloads run the same group-by-group spelling algorithm and differ only in
 * whether a currency description goes in front. A failure in either overload is written to the
 * shared static ErrMsg and reported as a false return. Apart from that field, no method keeps
 * state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ra.ce.common;
using ra.ce.fin.finLib;

namespace ra.ce.fin.finLib
{
    public class FinUtil
    {
        #region Member

        /// <summary>
        /// Holds the text of the last CovNumToWord failure. It is static, so every caller shares
        /// it, and it is only ever overwritten, never cleared, so an old message can still be there
        /// after a later successful call.
        /// </summary>
        public static String ErrMsg;

        #endregion

        #region Method

        public FinUtil()
        {
        }
        
        /// <summary>
        /// Writes the words for the absolute value of nPackNum into sResult, with currDescr and a
        /// space in front, and returns true. If any step throws, it returns false and fills ErrMsg.
        /// Values of one trillion or more that still fit an Int64 return true and leave sResult as
        /// it was passed in.
        /// </summary>
        public static Boolean CovNumToWord(Double nPackNum, 
                                           ref String sResult, String currDescr)
        {
            try
            {
                Int32 nLenARR;
                String sEng = "", sTemp = "", sTmp, nTh = "";
                Int32 nPos;

                // The three tables are indexed by digit minus one, so a zero digit must never
                // reach them, and every branch below tests for a non-zero digit first. teen starts
                // at Eleven, so ten itself comes from ten[0].
                String[] unit = new String[9];
                unit[0] = "One"; unit[1] = "Two"; unit[2] = "Three";
                unit[3] = "Four"; unit[4] = "Five"; unit[5] = "Six";
                unit[6] = "Seven"; unit[7] = "Eight"; unit[8] = "Nine";

                String[] teen = new String[9];
                teen[0] = "Eleven"; teen[1] = "Twelve"; teen[2] = "Thirteen";
                teen[3] = "Fourteen"; teen[4] = "Fifteen"; teen[5] = "Sixteen";
                teen[6] = "Seventeen"; teen[7] = "Eighteen"; teen[8] = "Nineteen";

                String[] ten = new String[9];
                ten[0] = "Ten"; ten[1] = "Twenty"; ten[2] = "Thirty"; ten[3] = "Forty";
                ten[4] = "Fifty"; ten[5] = "Sixty"; ten[6] = "Seventy"; ten[7] = "Eighty";
                ten[8] = "Ninety";

                // The sign is dropped, so -12.5 and 12.5 give the same words.
                if (nPackNum < 0)
                {
                    nPackNum = -nPackNum;
                }
                // Formatting to two decimals fixes the cents before the text is split. For
                // example, 7.5 becomes "7.50", which gives "7" as the whole part and "50" as the
                // cents.
                String sPackNo = nPackNum.ToString("0.00").Trim();
                String nPackNoBefore = sPackNo.IndexOf('.') > 0 ?
                    sPackNo.Substring(0, sPackNo.IndexOf('.')) : "0";
                Int32 nPackNo_LEN = nPackNoBefore.Length;
                // The two digits after the point are taken as the cents, and the two-decimal
                // format always supplies both.
                String sPackNoAfter = sPackNo.IndexOf('.') < 0 ?
                    "0" : sPackNo.Substring(sPackNo.IndexOf('.') + 1, 2);

                // A whole part too large for Int64 throws OverflowException here, and the catch
                // turns that into a false result.
                Int64 nParseNum = Int64.Parse(nPackNoBefore);
                Int32 nParseCent = Int32.Parse(sPackNoAfter);

                Int32 nGroup = 0;
                // Only values below one trillion are spelled, because the scale words below go no
                // higher than Billion.
                if (nPackNum >= 0 && nPackNum < 1000000000000)
                {
                    // Each pass cuts the leading group, one to three digits long, off the
                    // remaining whole-part digits and picks the scale word for it. The loop ends
                    // when no digits are left.
                    while (nPackNo_LEN > 0)
                    {
                        if (nPackNo_LEN >= 10)
                        {
                            nGroup = 9;
                            nTh = " Billion ";
                        }
                        else if (nPackNo_LEN >= 7)
                        {
                            nGroup = 6;
                            nTh = " Million ";
                        }
                        else if (nPackNo_LEN >= 4)
                        {
                            nGroup = 3;
                            nTh = " Thousand ";
                        }
                        else
                        {
                            nGroup = 0;
                            nTh = " ";
                        }

                        // nPos is the length of the leading group. For "1234567" (length 7, group
                        // 6), nPos is 1, so sTmp is "1" and "234567" is left for the next pass.
                        nPos = nPackNo_LEN - nGroup;
                        sTmp = nPackNoBefore.Substring(0, nPos);
                        nLenARR = Int32.Parse(sTmp);

                        nPackNoBefore = nPackNoBefore.Substring(nPos);
                        nPackNo_LEN = nPackNoBefore.Length;

                        switch (nPos)
                        {
                            // A one-digit group. A whole part of "0" has nPackNo_LEN 1 and ends up
                            // here, adds nothing and gets no scale word, so 0.50 spells only the
                            // cents.
                            case 1: //1 keyed in
                                if (nLenARR >= 1 && nLenARR <= 9)
                                {
                                    sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(0, 1)) - 1] : sEng + " and " + unit[Int32.Parse(sTmp.Substring(0, 1)) - 1];
                                    if (sEng != "") sEng += nTh;
                                }
                                break;
                            // A two-digit group. 11 to 19 use teen, and 10 or 20 to 99 use ten
                            // plus an optional unit, so "45" gives "Forty Five".
                            case 2://2 keyed in
                                if (nLenARR >= 1 && nLenARR <= 9)
                                {
                                    if (Int32.Parse(sTmp.Substring(1, 1)) > 0)
                                        sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(1, 1)) - 1] : sEng + " and " + unit[Int32.Parse(sTmp.Substring(1, 1)) - 1];
                                }
                                else if (nLenARR >= 11 && nLenARR <= 19)
                                    sEng = sEng == "" ? teen[nLenARR - 11] : sEng + " and " + teen[nLenARR - 11];
                                else if (nLenARR >= 10 && nLenARR <= 99)
                                {
                                    if (Int32.Parse(sTmp.Substring(1, 1)) > 0)
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(1, 1)) - 1]
                                                        : sEng + " and " + ten[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(1, 1)) - 1];
                                    else
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(0, 1)) - 1] : sEng + " and " + ten[Int32.Parse(sTmp.Substring(0, 1)) - 1];
                                }
                                // The scale word is added only when the group is non-zero, so an
                                // all-zero group adds neither words nor a scale word.
                                if (sEng != "" && nLenARR > 0) sEng += nTh;

                                break;
                            // A three-digit group: the hundreds digit first, then the last two
                            // digits handled as in the two-digit case. "015" skips the hundreds
                            // and gives "Fifteen", and "000" adds nothing, so 1000000 reads just
                            // "One Million". Every piece after the first is joined with " and ",
                            // and the steps after the loop trim these joiners.
                            case 3://3 keyed in
                                if (Int32.Parse(sTmp.Substring(0, 1)) >= 1 && Int32.Parse(sTmp.Substring(0, 1)) <= 9)
                                    sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " Hundred "
                                        : sEng + " and " + unit[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " Hundred ";

                                if (Int32.Parse(sTmp.Substring(1, 2)) >= 1 && Int32.Parse(sTmp.Substring(1, 2)) <= 9)
                                {
                                    if (Int32.Parse(sTmp.Substring(2, 1)) > 0)
                                        sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(2, 1)) - 1] : sEng + " and " + unit[Int32.Parse(sTmp.Substring(2, 1)) - 1];
                                }
                                else if (Int32.Parse(sTmp.Substring(1, 2)) >= 11 && Int32.Parse(sTmp.Substring(1, 2)) <= 19)
                                    sEng = sEng == "" ? teen[Int32.Parse(sTmp.Substring(1, 2)) - 11]
                                                    : sEng + " and " + teen[Int32.Parse(sTmp.Substring(1, 2)) - 11];
                                else if (Int32.Parse(sTmp.Substring(1, 2)) >= 10 && Int32.Parse(sTmp.Substring(1, 2)) <= 99)
                                {
                                    if (Int32.Parse(sTmp.Substring(2, 1)) > 0)
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(1, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(2, 1)) - 1]
                                                        : sEng + " and " + ten[Int32.Parse(sTmp.Substring(1, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(2, 1)) - 1];
                                    else
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(1, 1)) - 1] : sEng + " and " + ten[Int32.Parse(sTmp.Substring(1, 1)) - 1];
                                }

                                if (sEng != "" && nLenARR > 0) sEng += nTh;

                                break;
                        }
                    }

                    // The cents are spelled from their two digits with the same tables. "05" gives
                    // "Five", "15" gives "Fifteen" and "50" gives "Fifty".
                    sTemp = "";
                    if (nParseCent >= 1 && nParseCent <= 9)
                    {
                        if (Int32.Parse(sPackNoAfter.Substring(1, 1)) > 0)
                            sTemp = sTemp == "" ? unit[Int32.Parse(sPackNoAfter.Substring(1, 1)) - 1] : sTemp + " and " + unit[Int32.Parse(sPackNoAfter.Substring(1, 1)) - 1];
                    }
                    else if (nParseCent >= 11 && nParseCent <= 19)
                        sTemp = sTemp == "" ? teen[nParseCent - 11] : sTemp + teen[nParseCent - 11];
                    else if (nParseCent >= 10 && nParseCent <= 99)
                    {
                        if (Int32.Parse(sPackNoAfter.Substring(1, 1)) > 0)
                            sTemp = sTemp == "" ? ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1] + " " + unit[Int32.Parse(sPackNoAfter.Substring(1, 1)) - 1]
                                            : sTemp + ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1];
                        else
                            sTemp = sTemp == "" ? ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1] : sTemp + ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1];
                    }

                    String tempStr = " and ";

                    // When there are cents, every " and " joiner in the whole-number words is
                    // removed and a single "and " goes before the cents, unless the whole part is
                    // empty. So 1234567.89 reads One Million Two Hundred Thirty Four Thousand Five
                    // Hundred Sixty Seven and Eighty Nine Cents Only.
                    if (sTemp != "")
                    {
                        sEng = sEng.Replace(tempStr, "");
                        // Only exactly one cent takes the singular word.
                        if (nParseCent == 1)
                        {
                            sTemp = (sEng == "" ? "" : "and ") + sTemp + " Cent ";
                        }
                        else
                        {
                            sTemp = (sEng == "" ? "" : "and ") + sTemp + " Cents ";
                        }

                    }
                    else
                    {
                        // With no cents, only the last " and " joiner is kept and the earlier ones
                        // are removed. For 1234 the words become One Thousand Two Hundred and
                        // Thirty Four.
                        Int32 nStrPos = sEng.LastIndexOf(tempStr);
                        if (nStrPos > -1)
                            sEng = sEng.Substring(0, nStrPos).Replace(tempStr, "") + sEng.Substring(nStrPos, sEng.Length - nStrPos);
                    }
                    sResult = sEng + sTemp;
                    // "Only" is added to a non-empty result. A zero amount gives empty words, so
                    // this overload then returns just currDescr followed by a space.
                    sResult = sResult.Trim() == "" ? "" : sResult + "Only";
                    sResult = currDescr + " " + sResult;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Records which method threw, the exception source and its message, tagged with
                // this method's name.
                ErrMsg = ex.TargetSite.ToString() + "\n" +
                         ex.Source + "\n" +
                         ex.Message + "\n" + "CovNumToWord";
                return false;
            }
        }

        /// <summary>
        /// Same conversion as the overload above, but with no currency prefix in front. A zero
        /// amount leaves sResult empty.
        /// </summary>
        public static Boolean CovNumToWord(Double nPackNum, ref String sResult)
        {
            try
            {
                Int32 nLenARR;
                String sEng = "", sTemp = "", sTmp, nTh = "";
                Int32 nPos;

                String[] unit = new String[9];
                unit[0] = "One"; unit[1] = "Two"; unit[2] = "Three";
                unit[3] = "Four"; unit[4] = "Five"; unit[5] = "Six";
                unit[6] = "Seven"; unit[7] = "Eight"; unit[8] = "Nine";

                String[] teen = new String[9];
                teen[0] = "Eleven"; teen[1] = "Twelve"; teen[2] = "Thirteen";
                teen[3] = "Fourteen"; teen[4] = "Fifteen"; teen[5] = "Sixteen";
                teen[6] = "Seventeen"; teen[7] = "Eighteen"; teen[8] = "Nineteen";

                String[] ten = new String[9];
                ten[0] = "Ten"; ten[1] = "Twenty"; ten[2] = "Thirty"; ten[3] = "Forty";
                ten[4] = "Fifty"; ten[5] = "Sixty"; ten[6] = "Seventy"; ten[7] = "Eighty";
                ten[8] = "Ninety";

                if (nPackNum < 0)
                {
                    nPackNum = -nPackNum;
                }
                String sPackNo = nPackNum.ToString("0.00").Trim();
                String nPackNoBefore = sPackNo.IndexOf('.') > 0 ?
                    sPackNo.Substring(0, sPackNo.IndexOf('.')) : "0";
                Int32 nPackNo_LEN = nPackNoBefore.Length;
                String sPackNoAfter = sPackNo.IndexOf('.') < 0 ?
                    "0" : sPackNo.Substring(sPackNo.IndexOf('.') + 1, 2);

                Int64 nParseNum = Int64.Parse(nPackNoBefore);
                Int32 nParseCent = Int32.Parse(sPackNoAfter);

                Int32 nGroup = 0;
                // The whole spelling runs only below one trillion; larger values that parsed
                // return true with sResult untouched.
                if (nPackNum >= 0 && nPackNum < 1000000000000)
                {
                    while (nPackNo_LEN > 0)
                    {
                        if (nPackNo_LEN >= 10)
                        {
                            nGroup = 9;
                            nTh = " Billion ";
                        }
                        else if (nPackNo_LEN >= 7)
                        {
                            nGroup = 6;
                            nTh = " Million ";
                        }
                        else if (nPackNo_LEN >= 4)
                        {
                            nGroup = 3;
                            nTh = " Thousand ";
                        }
                        else
                        {
                            nGroup = 0;
                            nTh = " ";
                        }

                        nPos = nPackNo_LEN - nGroup;
                        sTmp = nPackNoBefore.Substring(0, nPos);
                        nLenARR = Int32.Parse(sTmp);

                        nPackNoBefore = nPackNoBefore.Substring(nPos);
                        nPackNo_LEN = nPackNoBefore.Length;

                        switch (nPos)
                        {
                            case 1: //1 keyed in
                                if (nLenARR >= 1 && nLenARR <= 9)
                                {
                                    sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(0, 1)) - 1] : sEng + " and " + unit[Int32.Parse(sTmp.Substring(0, 1)) - 1];
                                    if (sEng != "") sEng += nTh;
                                }
                                break;
                            case 2://2 keyed in
                                if (nLenARR >= 1 && nLenARR <= 9)
                                {
                                    if (Int32.Parse(sTmp.Substring(1, 1)) > 0)
                                        sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(1, 1)) - 1] : sEng + " and " + unit[Int32.Parse(sTmp.Substring(1, 1)) - 1];
                                }
                                else if (nLenARR >= 11 && nLenARR <= 19)
                                    sEng = sEng == "" ? teen[nLenARR - 11] : sEng + " and " + teen[nLenARR - 11];
                                else if (nLenARR >= 10 && nLenARR <= 99)
                                {
                                    if (Int32.Parse(sTmp.Substring(1, 1)) > 0)
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(1, 1)) - 1]
                                                        : sEng + " and " + ten[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(1, 1)) - 1];
                                    else
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(0, 1)) - 1] : sEng + " and " + ten[Int32.Parse(sTmp.Substring(0, 1)) - 1];
                                }
                                if (sEng != "" && nLenARR > 0) sEng += nTh;

                                break;
                            case 3://3 keyed in
                                if (Int32.Parse(sTmp.Substring(0, 1)) >= 1 && Int32.Parse(sTmp.Substring(0, 1)) <= 9)
                                    sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " Hundred "
                                        : sEng + " and " + unit[Int32.Parse(sTmp.Substring(0, 1)) - 1] + " Hundred ";

                                if (Int32.Parse(sTmp.Substring(1, 2)) >= 1 && Int32.Parse(sTmp.Substring(1, 2)) <= 9)
                                {
                                    if (Int32.Parse(sTmp.Substring(2, 1)) > 0)
                                        sEng = sEng == "" ? unit[Int32.Parse(sTmp.Substring(2, 1)) - 1] : sEng + " and " + unit[Int32.Parse(sTmp.Substring(2, 1)) - 1];
                                }
                                else if (Int32.Parse(sTmp.Substring(1, 2)) >= 11 && Int32.Parse(sTmp.Substring(1, 2)) <= 19)
                                    sEng = sEng == "" ? teen[Int32.Parse(sTmp.Substring(1, 2)) - 11]
                                                    : sEng + " and " + teen[Int32.Parse(sTmp.Substring(1, 2)) - 11];
                                else if (Int32.Parse(sTmp.Substring(1, 2)) >= 10 && Int32.Parse(sTmp.Substring(1, 2)) <= 99)
                                {
                                    if (Int32.Parse(sTmp.Substring(2, 1)) > 0)
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(1, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(2, 1)) - 1]
                                                        : sEng + " and " + ten[Int32.Parse(sTmp.Substring(1, 1)) - 1] + " " + unit[Int32.Parse(sTmp.Substring(2, 1)) - 1];
                                    else
                                        sEng = sEng == "" ? ten[Int32.Parse(sTmp.Substring(1, 1)) - 1] : sEng + " and " + ten[Int32.Parse(sTmp.Substring(1, 1)) - 1];
                                }

                                if (sEng != "" && nLenARR > 0) sEng += nTh;

                                break;
                        }
                    }

                    sTemp = "";
                    if (nParseCent >= 1 && nParseCent <= 9)
                    {
                        if (Int32.Parse(sPackNoAfter.Substring(1, 1)) > 0)
                            sTemp = sTemp == "" ? unit[Int32.Parse(sPackNoAfter.Substring(1, 1)) - 1] : sTemp + " and " + unit[Int32.Parse(sPackNoAfter.Substring(1, 1)) - 1];
                    }
                    else if (nParseCent >= 11 && nParseCent <= 19)
                        sTemp = sTemp == "" ? teen[nParseCent - 11] : sTemp + teen[nParseCent - 11];
                    else if (nParseCent >= 10 && nParseCent <= 99)
                    {
                        if (Int32.Parse(sPackNoAfter.Substring(1, 1)) > 0)
                            sTemp = sTemp == "" ? ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1] + " " + unit[Int32.Parse(sPackNoAfter.Substring(1, 1)) - 1]
                                            : sTemp + ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1];
                        else
                            sTemp = sTemp == "" ? ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1] : sTemp + ten[Int32.Parse(sPackNoAfter.Substring(0, 1)) - 1];
                    }

                    // The " and " joiners are pruned the same way as in the overload above,
                    // depending on whether cents are present.
                    String tempStr = " and ";

                    if (sTemp != "")
                    {
                        sEng = sEng.Replace(tempStr, "");
                        if (nParseCent == 1)
                        {
                            sTemp = (sEng == "" ? "" : "and ") + sTemp + " Cent ";
                        }
                        else
                        {
                            sTemp = (sEng == "" ? "" : "and ") + sTemp + " Cents ";
                        }
                    }
                    else
                    {
                        Int32 nStrPos = sEng.LastIndexOf(tempStr);
                        if (nStrPos > -1)
                            sEng = sEng.Substring(0, nStrPos).Replace(tempStr, "") + sEng.Substring(nStrPos, sEng.Length - nStrPos);
                    }
                    sResult = sEng + sTemp;
                    sResult = sResult.Trim() == "" ? "" : sResult + "Only";
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.TargetSite.ToString() + "\n" +
                         ex.Source + "\n" +
                         ex.Message + "\n" + "CovNumToWord";
                return false;
            }
        }

        /// <summary>
        /// Estimates the days from the document's month to the as-at month in whole months through
        /// getDays, ignoring the day of the month. Both strings go through Convert.ToDateTime, so
        /// an unparsable date throws to the caller. If both fall in the same month and year, the
        /// result is 1.
        /// </summary>
        public static int getMonthDate(String docDt, String asAtDt)
        {
            int i_year = 0, i_yearchk = 0;
            int i_month = 0, i_monthchk = 0;
            int monthdate = 0;
            int start_month = 0;

            i_yearchk = Convert.ToDateTime(asAtDt).Year;
            i_monthchk = Convert.ToDateTime(asAtDt).Month;
            i_year = Convert.ToDateTime(docDt).Year;
            i_month = Convert.ToDateTime(docDt).Month;

            if (i_monthchk == i_month && i_yearchk == i_year)
            {
                monthdate = 1;
                return monthdate;

            }
            else if (i_yearchk == i_year)
            {
                // Same year: the month difference, so document month 3 and as-at month 5 give 2,
                // then 61. A document later in the year gives a negative difference, which getDays
                // maps to 0.
                monthdate = i_monthchk - i_month;
                monthdate = getDays(monthdate);

                return monthdate;


            }
            else
            {
                // Across years, it starts with the months already passed in the as-at year. It
                // then counts back one year at a time, adding 361 for each full year and 12 minus
                // the document month for the document's own year. A document in month 11 of the
                // year before, with as-at month 2, gives 61 + 31 = 92.
                monthdate = getDays(i_monthchk);

                while (i_yearchk != i_year)
                {
                    i_yearchk = i_yearchk - 1;

                    if (i_year == i_yearchk)
                    {
                        start_month = 12 - i_month;
                        monthdate = monthdate + getDays(start_month);
                    }
                    else
                    {
                        monthdate = monthdate + getDays(12);
                    }
                    // Returning once the total passes 400 also ends the loop when the document
                    // year is after the as-at year. In that case the countdown never meets it, but
                    // each pass adds 361.
                    if (monthdate > 400)
                        return monthdate;
                }
                return monthdate;


            }



        }

        /// <summary>
        /// Maps a month count of 1 to 12 to thirty times the count plus one, so 1 gives 31 and 12
        /// gives 361. Zero and any value outside 1 to 12 give 0.
        /// </summary>
        public static int getDays(int i)
        {
            int monthDays = 0;

            if (i == 0)
                monthDays = 0;
            else if (i == 1)
                monthDays = 31;
            else if (i == 2)
                monthDays = 61;
            else if (i == 3)
                monthDays = 91;
            else if (i == 4)
                monthDays = 121;
            else if (i == 5)
                monthDays = 151;
            else if (i == 6)
                monthDays = 181;
            else if (i == 7)
                monthDays = 211;
            else if (i == 8)
                monthDays = 241;
            else if (i == 9)
                monthDays = 271;
            else if (i == 10)
                monthDays = 301;
            else if (i == 11)
                monthDays = 331;
            else if (i == 12)
                monthDays = 361;


            return monthDays;
        }

        /// <summary>
        /// Converts each row's amount by the ratio of its rate to hdrRate, negates the result when
        /// source is "C", and sums everything into amtTtl. Returns true only when the table has
        /// rows and nothing throws. An empty table returns false and leaves amtTtl unchanged. A
        /// missing "rate" or "amount" column throws inside the try and also gives false.
        /// </summary>
        public static Boolean calculateAmount(DataTable itmTb, 
                                              ref Double amtTtl, 
                                              Double hdrRate, String source)
        {
            Boolean flag = false;

            try
            {

                if (itmTb.Rows.Count > 0)
                {
                    DataRow dr;

                    Double tmpAmt;
                    // A scratch table holds the converted values so that DataTable.Compute can
                    // total them.
                    DataTable dtTtl = new DataTable("ttlTable");

                    dtTtl.Clear();
                    dtTtl.Columns.Add("rate", System.Type.GetType("System.Double"));
                    dtTtl.Columns.Add("amt", System.Type.GetType("System.Double"));
                    dtTtl.Columns.Add("amtTtl", System.Type.GetType("System.Double"));


                    for (int i = 0; i < itmTb.Rows.Count; i++)
                    {
                        dr = dtTtl.NewRow();
                        dr["rate"] = ConvertUtil.ConvertObjToDouble(itmTb.Rows[i]["rate"]);
                        dr["amt"] = ConvertUtil.ConvertObjToDouble(itmTb.Rows[i]["amount"]);

                        // Rate, amount and header rate are formatted with the configured
                        // FinancialSetting formats and converted back, so the product uses values
                        // at the configured precision. For rate 3.2, hdrRate 1.6 and amount 100
                        // the row total is 200, or -200 when source is "C".
                        String str1 = ConvertUtil.ConvertObjToDouble(dr["rate"]).ToString(FinancialSetting.RateFormat);
                        String str2 = ConvertUtil.ConvertObjToDouble(dr["amt"]).ToString(FinancialSetting.AmountFormat);
                        String hrate = hdrRate.ToString(FinancialSetting.RateFormat);

                        tmpAmt = ConvertUtil.ConvertStrToDouble(str1)
                                    / ConvertUtil.ConvertStrToDouble(hrate)
                                    * ConvertUtil.ConvertStrToDouble(str2);

                        if (source.Equals("C"))
                            dr["amtTtl"] = -tmpAmt;
                        else
                            dr["amtTtl"] = tmpAmt;

                        dtTtl.Rows.Add(dr);

                    }


                    // Compute sums amtTtl over every row of the scratch table.
                    Object obsum = dtTtl.Compute("Sum(amtTtl)", "");
                    amtTtl = ConvertUtil.ConvertObjToDouble(obsum);
                    flag = true;
                }

                return flag;


            }
            catch (Exception)
            {
                flag = false;
                return flag;
            }
        }

        /// <summary>
        /// Does the same as the DataTable overload, but reads the rate and amount cells of each row
        /// in ugrid.Rows. There is no try block, so exceptions reach the caller. It always returns
        /// true and always assigns amtTtl, even when the grid has no rows.
        /// </summary>
        public static Boolean calculateAmount(ref UltraGrid ugrid, ref Double amtTtl, 
                                              Double hdrRate, String source)
        {
            String str1 = "", str2 = "";
            Double tmpAmt = 0.0;

            DataTable dtTtl = new DataTable("ttlTable");
            DataRow dr;

            dtTtl.Clear();
            dtTtl.Columns.Add("rate", System.Type.GetType("System.Double"));
            dtTtl.Columns.Add("amt", System.Type.GetType("System.Double"));
            dtTtl.Columns.Add("amtTtl", System.Type.GetType("System.Double"));

            if (ugrid.Rows.Count > 0)
            {
                foreach (UltraGridRow gridRow in ugrid.Rows)
                {
                    dr = dtTtl.NewRow();
                    dr["rate"] = ConvertUtil.ConvertObjToDouble(gridRow.Cells["rate"].Value);
                    // A DBNull amount counts as 0, so that row adds nothing to the total.
                    if (gridRow.Cells["amount"].Value == DBNull.Value)
                    {
                        dr["amt"] = 0.0;
                    }
                    else
                    {
                        dr["amt"] = ConvertUtil.ConvertObjToDouble(gridRow.Cells["amount"].Value);
                    }

                    str1 = ConvertUtil.ConvertObjToDouble(dr["rate"]).ToString(FinancialSetting.RateFormat);
                    str2 = ConvertUtil.ConvertObjToDouble(dr["amt"]).ToString(FinancialSetting.AmountFormat);
                    String hrate = hdrRate.ToString(FinancialSetting.RateFormat);
                    tmpAmt = ConvertUtil.ConvertStrToDouble(str1)
                                / ConvertUtil.ConvertStrToDouble(hrate)
                                * ConvertUtil.ConvertStrToDouble(str2);

                    if (source.Equals("C"))
                        dr["amtTtl"] = -tmpAmt;
                    else
                        dr["amtTtl"] = tmpAmt;

                    dtTtl.Rows.Add(dr);

                }
            }

            Object obsum = dtTtl.Compute("Sum(amtTtl)", "");
            amtTtl = ConvertUtil.ConvertObjToDouble(obsum);

            return true;

        }

        /// <summary>
        /// Returns false when hdrTb holds any row for this branch, source and doc_no with completed
        /// = 0. Returns true when there is none, including when no row matches at all. Any
        /// exception from Select, such as a missing column, also gives false.
        /// </summary>
        public static Boolean ChkComplete(DataTable hdrTb, String sModule, 
                                        String branch, String source, String doc_no)
        {
            Boolean calcRslt = false;
            try
            {
                DataRow[] drSel = hdrTb.Select("branch = '" + branch + "'" +
                                " and source = '" + source + "'" +
                                " and doc_no = '" + doc_no +
                                "' and completed = 0");

                if (drSel.Length > 0) return calcRslt;
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a ClosingErrMsg with the given source, doc_no and descr to closeLst and returns
        /// true. If building or adding it throws, for example because closeLst is null, the
        /// exception is swallowed and false is returned.
        /// </summary>
        public static Boolean StoreClosingErrMsg(String source, String doc_no,
                        String descr, ref ClosingErrMsgLst closeLst)
        {
            Boolean flag = false;

            try
            {
                ClosingErrMsg closeMsg = new ClosingErrMsg();
                closeMsg.source = source;
                closeMsg.doc_no = doc_no;
                closeMsg.Descr = descr;
                closeLst.Add(closeMsg);
                flag = true;
            }
            catch (Exception)
            {

            }
            return flag;
        }

        #endregion

    }

    #region UtilClass

    /// <summary>
    /// Holds one closing error: the document source, the document number and a description, each
    /// starting as an empty string.
    /// </summary>
    public class ClosingErrMsg
    {
        public String source = "";
        public String doc_no = "";
        public String Descr = "";

        public ClosingErrMsg()
        {
        }

    }

    /// <summary>
    /// A typed list over CollectionBase's inner list. Item casts the stored object back, and an
    /// index out of range throws.
    /// </summary>
    public class ClosingErrMsgLst : System.Collections.CollectionBase
    {

        public void Add(ClosingErrMsg itm)
        {
            List.Add(itm);
        }

        public ClosingErrMsg Item(Int32 index)
        {
             return (ClosingErrMsg)List[index];
        }

    }

    #endregion
}
