using System;
using UnityEngine;

//  파일을 작성 중에 에러가 발생할 경우의 예외
public class SaveDataDestroyException : Exception
{
    public SaveDataDestroyException(string message) : base(message) { }
    /// <summary>
    /// Keeps the original failure as InnerException so its cause stays visible.
    /// </summary>
    public SaveDataDestroyException(string message, Exception exception) : base(message, exception) { }
}
