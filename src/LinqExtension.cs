/*
 * LINQ-style helpers: eager ForEach overloads with and without an index, FindIndex over any
 * sequence, and a parser that turns a comma-separated tag string into a key/value map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public static class LinqExtension
{
    public static void ForEach<T>(this IEnumerable<T> src, Action<T, int> func)
    {
        foreach (var item in src.Select((x, i) => new { Value = x, Index = i }))
        {
            func(item.Value, item.Index);
        }
    }

    public static void ForEach<T>(this IEnumerable<T> src, Action<T> func)
    {
        foreach (var item in src)
        {
            func(item);
        }
    }

    public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
    {
        if (items == null)
        {
            throw new ArgumentNullException("items");
        }

        if (predicate == null)
        {
            throw new ArgumentNullException("predicate");
        }

        // Example: for [4, 7, 9] and the predicate x > 5, the loop returns 1. With no match, it
        // returns -1 after a full pass.
        var retVal = 0;
        foreach (var item in items)
        {
            if (predicate(item)) return retVal;
            retVal++;
        }
        return -1;
    }


    public static Dictionary<String, String> TagToDictionary(this string tags)
    {
        // Only the first two '=' parts are used, so "a=1=2" maps a to "1". A repeated key makes
        // ToDictionary throw ArgumentException. Example: "big,hp=3" gives big → "true" and hp →
        // "3".
        return tags
            .Split(',')  //対象の文字列をカンマで区切って配列にする
            .Select(a => a.Split('='))   //配列化した文字列たちを[=]で区切って配列にする。結果[[... ...][... ...]...]となる
            .ToDictionary(a => a[0],  //この時点では配列化文字列[...]が要素a。そのうちのa[0]を辞書用のキーに登録
                          a => a.Length == 1 ?   //この時点でa[0],a[1]分けたのでa.Lengthが1ならvalueがないので
                           "true" : a[1]);       //"true"を、存在するならそのままvalueに登録
    }
}
