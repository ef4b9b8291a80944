using System;
using System.Collections.Generic;


public static class CSVUtility
{
    public static Dictionary<string,string> ParseKVS(string src ,int column=0,int skiprow=0) {
        string[] ss = src.Replace("\r",string.Empty).Split("\n"[0]);
        Dictionary<string,string> data = new Dictionary<string,string>();
        if (column == 0){
            for ( int i=0;i<ss.Length;i++ ) {
                if ( skiprow > i) continue;
                int idx = ss[i].IndexOf(","[0]);
                if ( idx == -1 || data.ContainsKey(ss[i].Substring(0,idx)) ) continue;
                data.Add(ss[i].Substring(0,idx) , ss[i].Substring(idx+1));
            }   
        }
        else {
            for ( int i=0;i<ss.Length;i++ ) {
                if ( skiprow > i) continue;
                string[] kv = ss[i].Split(","[0]);
                if ( kv.Length <= column || kv[0] == string.Empty || data.ContainsKey(kv[0]) ) continue;
                data.Add(kv[0],kv[column]);
            }
        }
        return data;
    }
    public static Dictionary<string,string[]> ParseCSV(string src ,int skiprow=0) {
        string[] ss = src.Replace("\r",string.Empty).Split("\n"[0]);
        Dictionary<string,string[]> data = new Dictionary<string,string[]>();
        for ( int i=0;i<ss.Length;i++ ) {
            if ( skiprow > i) continue;
            string[] ssall = ss[i].Split(","[0]);
            if ( data.ContainsKey(ssall[0]) ) continue;
            data.Add(ssall[0],ssall);
        }
        return data;
    }
}
