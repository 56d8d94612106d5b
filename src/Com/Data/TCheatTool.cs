/*
 * Matches a process name against the keyword lists of the loaded cheat-tool records and returns
 * the first record with a keyword inside that name.
 */
using System;
using System.Collections.Generic;

namespace Com.Data
{
    public class TCheatTool : TData<TCheatTool>
    {
        public readonly static string fileName = "cheat";
        public string name { get; protected set; }
        public List<string> keyword { get; protected set; }

        public static TCheatTool CheckIsCheatTool(string progressName)
        {
            foreach (var tool in data.Values)
            {
                foreach (var word in tool.keyword)
                {
                    // A keyword anywhere in the name is a match; if no record matches, the result
                    // is null.
                    if (progressName.IndexOf(word) > -1)
                    {
                        return tool;
                    }
                }
            }
            return null;
        }
    }
}
