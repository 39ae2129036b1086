/*
 * Keeps one static instance of each of six System.ComponentModel converter types; the fields are
 * set when the class is first used, and nothing shown here reads them.
 */
using System.ComponentModel;
using UnityEngine;

// 处理iOS上System.ComponentModel.Int32Converter 在IL2CPP当AOT再生成时类型丢失的问题
public class AotTypes : MonoBehaviour
{
    public static Int32Converter _unused1  = new Int32Converter();
    public static SingleConverter _unused2  = new SingleConverter();
    public static DecimalConverter _unused3  = new DecimalConverter();
    public static DoubleConverter _unused4  = new DoubleConverter();
    public static Int64Converter _unused5  = new Int64Converter();
    public static ArrayConverter _unused6  = new ArrayConverter();
}
