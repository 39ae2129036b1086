/*
 * Pairs a bundle name with its loaded Unity AssetBundle.
 */
using System;
using UnityEngine;
using Debug=D;
using Object=UnityEngine.Object;

// 正在加载的AssetBundle.

public class LoadingBundle
{

    public string name;

    public AssetBundle ab;
}
