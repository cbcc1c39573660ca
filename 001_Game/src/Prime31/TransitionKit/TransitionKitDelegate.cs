/*
 * Contract a transition supplies: its shader, display mesh and texture, plus a coroutine that
 * receives the TransitionKit.
 */
using UnityEngine;
using System.Collections;


namespace Prime31.TransitionKit
{
	public interface TransitionKitDelegate
	{
		Shader shaderForTransition();
		Mesh meshForDisplay();
		Texture2D textureForDisplay();
		IEnumerator onScreenObscured( TransitionKit transitionKit );
	}
}
