/*
 * Turns an integer status into translated text by looking up resources named by the base plus a
 * number, and joins several of them with ". " when the value holds several flag bits.
 */
using System.Text;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Helpers
{
  static class StatusJoiner
  {
    internal static string GetStatus(string resourceNameBase, int result, int startSplittingFrom)
    {
      // Below startSplittingFrom the whole value names a single resource.
      if (result < startSplittingFrom)
      {
        // Single status.
        return Translator.GetString(resourceNameBase + result.ToString());
      }
      else
      {
        // Split status.
        StringBuilder newResult = new StringBuilder();

        // The loop tests the bits from startSplittingFrom up to result by doubling, so bits below
        // that start are ignored. For example, start 4 and result 12 test 4 and 8 and give "text4.
        // text8".
        for (int nextStageStatusValue = startSplittingFrom; nextStageStatusValue <= result; nextStageStatusValue <<= 1)
        {
          if ((result & nextStageStatusValue) != 0)
          {
            if (newResult.Length > 0)
            {
              // This is not the first, append dot.
              newResult.AppendFormat(". {0}", Translator.GetString(resourceNameBase + nextStageStatusValue.ToString()));
            }
            else
            {
              // This is the first part of status.
              newResult.AppendFormat("{0}", Translator.GetString(resourceNameBase + nextStageStatusValue.ToString()));
            }
          }
        }

        return newResult.ToString();
      }
    }
  }
}
