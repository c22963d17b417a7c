/*
 * Takes every target scene callback and does nothing with any of them, so it can be registered
 * where a handler is needed.
 */
using UnityEngine;

namespace Tordabex
{
	public class ScannerHandler : ITargetSceneEventHandler
	{
		public void OnRestart()
		{
		}
		
		public void OnImageTargetQualityChanged(TargetQuality previousQuality, TargetQuality newQuality)
		{
			
		}
		
		public void OnImageTargetStartWarp()
		{
		}
		
		public void OnImageTargetWarped(Texture2D texture)
		{
		}

		public void OnTargetSceneStart()
		{
		}

		public void OnTargetSceneTrackingChanged(bool hasTracking)
		{
		}
	}
}
