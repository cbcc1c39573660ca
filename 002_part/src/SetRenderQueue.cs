/*
 * Every frame, sets each child renderer's shared materials to their shader's render queue plus
 * mRendererQueue; renderers are gathered once at start, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetRenderQueue : MonoBehaviour {

	public int mRendererQueue = 0;

	Renderer[] mRd = null;
	 
	void Start () {
		mRd = transform.GetComponentsInChildren<Renderer>();
	}
	 
	void Update () {
		if (mRd != null && mRd.Length > 0) {
			foreach (var rd in mRd) {
				if (rd != null && rd.sharedMaterials != null && rd.sharedMaterials.Length > 0) {
					foreach (var ma in rd.sharedMaterials) {
						if (ma == null) continue;
						ma.renderQueue = ma.shader.renderQueue + mRendererQueue;
					}
				}
			}
		}
	}
}
