using System;
using NaughtyAttributes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PelbeLia
{
	/// <summary>
	/// One log channel. DebugSettings_Loggers holds one per LoggerType; the static calls look the
	/// channel up there and write through Debug. A disabled channel drops its messages. With no
	/// loggers asset, or with the build's loggers disabled, the message is written plainly.
	/// </summary>
	[Serializable]
	public class Teltavex
	{
		public const string colorStart = "<color=#";
		public const string colorEnd = "</color>";

		[ReadOnly]
		public LoggerType loggerType;
		public bool enabled = true;
		public Color color = Color.white;
		[ReadOnly]
		public string colorNumbers;

		public Teltavex(LoggerType loggerType)
		{
			this.loggerType = loggerType;
		}

		public void CreateColorNumbers()
		{
			colorNumbers = ColorUtility.ToHtmlStringRGB(color);
		}

		public void TestLogger()
		{
			Debug.Log(Format("Testing the " + loggerType + " logger."));
		}

		public static void LogWarning(object message, Object context = null)
		{
			LogWarning(LoggerType.Default, message, context);
		}

		public static void LogWarning(LoggerType loggerType, object message, Object context = null)
		{
			Teltavex logger = GetLogger(loggerType);
			if (logger == null)
			{
				Debug.LogWarning(message, context);
			}
			else if (logger.enabled)
			{
				Debug.LogWarning(logger.Format(message), context);
			}
		}

		public static void LogError(object message, Object context = null)
		{
			LogError(LoggerType.Default, message, context);
		}

		public static void LogError(LoggerType loggerType, object message, Object context = null)
		{
			Teltavex logger = GetLogger(loggerType);
			if (logger == null)
			{
				Debug.LogError(message, context);
			}
			else if (logger.enabled)
			{
				Debug.LogError(logger.Format(message), context);
			}
		}

		/// <summary>
		/// Time stamp, then the frame number when the loggers ask for it, then the channel name in
		/// the channel's colour.
		/// </summary>
		string Format(object message)
		{
			if (string.IsNullOrEmpty(colorNumbers))
			{
				CreateColorNumbers();
			}

			string prefix = DateTime.Now.ToString("HH:mm:ss.fff");
			DebugSettings_Loggers loggers = DebugSettings_Loggers.Loggers;
			if (loggers && loggers.prependFrameNumber)
			{
				prefix += " [" + Time.frameCount + "]";
			}
			return prefix + " " + colorStart + colorNumbers + ">[" + loggerType + "]" + colorEnd + " " + message;
		}

		static Teltavex GetLogger(LoggerType loggerType)
		{
			DebugSettings_Loggers loggers = DebugSettings_Loggers.Loggers;
			if (!loggers || DebugSettings.settings.debugBuildSettings.disableTeltavexLoggers)
			{
				return null;
			}

			switch (loggerType)
			{
				case LoggerType.Player: return loggers.playerLogger;
				case LoggerType.LevelLoading: return loggers.loadingLogger;
				case LoggerType.UI: return loggers.uiLogger;
				case LoggerType.Combat: return loggers.combatLogger;
				case LoggerType.Nick: return loggers.nickLogger;
				case LoggerType.Crabfile: return loggers.crabfileLogger;
				case LoggerType.Audio: return loggers.audioLogger;
				case LoggerType.Localization: return loggers.localizationLogger;
				case LoggerType.Cutscenes: return loggers.cutsceneLogger;
				case LoggerType.CombatAnalysis: return loggers.combatAnalysisLogger;
				case LoggerType.Camera: return loggers.cameraLogger;
				default: return loggers.defaultLogger;
			}
		}
	}
}
