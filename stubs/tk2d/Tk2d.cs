// Stand-in for 2D Toolkit (tk2d) sprites, animated sprites and text meshes (tk2d is not available here).
using System.Collections.Generic;
using UnityEngine;

// The game only names this namespace in a using directive. A namespace is seen from another assembly
// only through a type in it, so it holds one internal, unused type.
namespace tk2dRuntime.TileMap { internal static class Placeholder { } }

public class tk2dBaseSprite : MonoBehaviour {
	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimationClip {
	public string name;
}

public class tk2dSpriteAnimationFrame { }

// The art is missing, so every clip is one blank frame shown for ClipLength seconds (game time).
// At its end a clip stops, reports the event of its one frame (frameNum 0), then its completion.
public class tk2dAnimatedSprite : tk2dSprite {
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public AnimationCompleteDelegate animationCompleteDelegate;
	public AnimationEventDelegate animationEventDelegate;

	const float ClipLength = 0.25f;
	// The clips this sprite has played; a clip's id is its index here.
	readonly List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
	static readonly tk2dSpriteAnimationFrame blankFrame = new tk2dSpriteAnimationFrame();

	int clipId = -1;
	float clipTime;
	bool playing;

	public void Play(string name) {
		clipId = clips.FindIndex(c => c.name == name);
		if (clipId < 0) {
			clipId = clips.Count;
			clips.Add(new tk2dSpriteAnimationClip { name = name });
		}
		clipTime = 0f;
		playing = true;
	}

	public void Stop() {
		playing = false;
	}

	// A clip has one frame, so every frame number is that frame, shown from its start.
	public void SetFrame(int currFrame) {
		clipTime = 0f;
	}

	void Update() {
		if (!playing) return;
		clipTime += Time.deltaTime;
		if (clipTime < ClipLength) return;
		playing = false;
		int endedId = clipId;
		tk2dSpriteAnimationClip ended = clips[endedId];
		if (animationEventDelegate != null) animationEventDelegate(this, ended, blankFrame, 0);
		if (animationCompleteDelegate != null) animationCompleteDelegate(this, endedId);
	}
}

public class tk2dTextMesh : MonoBehaviour {
	public string text { get; set; } = "";
	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	public Color color2 { get; set; } = new Color(1f, 1f, 1f, 1f);

	// tk2d rebuilds the text mesh from text and colours; nothing is drawn here.
	public void Commit() { }
}
