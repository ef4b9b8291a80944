/*
 * Global static state: a share-for-boost flag and the waiting screen object.
 */
using UnityEngine;

namespace SylaRiaFramework
{
	public static class App
	{
		public static bool isPostBoost = false;	// シェアでブーストを受け取る投稿中
		public static GameObject waitingCanvas;	// 起動待ちの画面
	}
}
