/*
 * Parses comma-separated text into dictionaries keyed by each row's first cell. It drops '\r',
 * skips the first skiprow lines, and when a key repeats, the first row wins.
 */
using System;
using System.Collections.Generic;


public static class CSVUtility
{
    public static Dictionary<string,string> ParseKVS(string src ,int column=0,int skiprow=0) {
        string[] lines = src.Replace("\r",string.Empty).Split("\n"[0]);
        Dictionary<string,string> data = new Dictionary<string,string>();
        // Column 0 means the value is everything after the first comma, so "hp,10,20" gives hp ->
        // "10,20". Lines without a comma are skipped.
        if (column == 0){
            for ( int i=0;i<lines.Length;i++ ) {
                if ( skiprow > i) continue;
                int idx = lines[i].IndexOf(","[0]);
                if ( idx == -1 || data.ContainsKey(lines[i].Substring(0,idx)) ) continue;
                data.Add(lines[i].Substring(0,idx) , lines[i].Substring(idx+1));
            }   
        }
        else {
            for ( int i=0;i<lines.Length;i++ ) {
                if ( skiprow > i) continue;
                string[] kv = lines[i].Split(","[0]);
                // Rows with too few cells or an empty key are skipped. With column 2, "hp,10,20"
                // gives hp -> "20".
                if ( kv.Length <= column || kv[0] == string.Empty || data.ContainsKey(kv[0]) ) continue;
                data.Add(kv[0],kv[column]);
            }
        }
        return data;
    }
    public static Dictionary<string,string[]> ParseCSV(string src ,int skiprow=0) {
        string[] lines = src.Replace("\r",string.Empty).Split("\n"[0]);
        Dictionary<string,string[]> data = new Dictionary<string,string[]>();
        for ( int i=0;i<lines.Length;i++ ) {
            if ( skiprow > i) continue;
            string[] cells = lines[i].Split(","[0]);
            if ( data.ContainsKey(cells[0]) ) continue;
            // The value holds every cell, key included, and a blank line adds the empty key once.
            data.Add(cells[0],cells);
        }
        return data;
    }
}
