// Stand-in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): Prepare completes on the next frame (or reports an error when there is no clip); nothing is decoded or shown.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Video
{
    /// <summary>
    /// Prepare records the current frame and queues the player. The first EngineLoop update on a
    /// later frame either clears playing and raises errorReceived when no clip is set, or marks the
    /// player prepared and raises prepareCompleted. Assigning a different clip resets all of this.
    /// </summary>
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        static readonly List<VideoPlayer> preparing = new List<VideoPlayer>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onUpdate += CompletePrepares;
            EngineLoop.onReset += () => preparing.Clear();
        }

        VideoClip clipValue;
        bool prepared;
        bool playing;
        int prepareFrame = -1;

        public event EventHandler prepareCompleted;

        public event ErrorEventHandler errorReceived;

        public VideoClip clip
        {
            get => clipValue;
            set
            {
                if (ReferenceEquals(clipValue, value)) return;
                clipValue = value;
                prepared = false;
                playing = false;
                prepareFrame = -1;
                preparing.Remove(this);
            }
        }

        public bool isPrepared => prepared;

        public void Prepare()
        {
            if (prepared || prepareFrame >= 0) return;
            prepareFrame = Time.frameCount;
            preparing.Add(this);
        }

        // Plays once prepared, preparing first when needed.
        public void Play()
        {
            playing = true;
            Prepare();
        }

        static void CompletePrepares()
        {
            foreach (VideoPlayer p in preparing.ToArray())
            {
                if (p.isDestroyed)
                {
                    preparing.Remove(p);
                    continue;
                }
                if (Time.frameCount <= p.prepareFrame) continue;
                preparing.Remove(p);
                p.prepareFrame = -1;
                try
                {
                    if (p.clipValue == null)
                    {
                        p.playing = false;
                        p.errorReceived?.Invoke(p, "VideoPlayer cannot prepare: no clip is set.");
                        continue;
                    }
                    p.prepared = true;
                    p.prepareCompleted?.Invoke(p);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
