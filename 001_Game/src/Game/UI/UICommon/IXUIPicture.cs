/*
 * A picture widget built on IXUIObject, with alpha, color, texture file and UV rectangle, click
 * callbacks given as a delegate or a string, and texture setters that take a path or a Texture
 * object.
 */
using UnityEngine;

namespace Game.UI.UICommon
{
    #region UIPicture
	public interface IXUIPicture : IXUIObject
	{
		#region Property

		float Alpha { get ;set; }

		Color Color { get ;set ;}

		string TextureFile { get; set; }

		Rect UVRect { get; set; }

		#endregion Property

		#region Method
		void Clear();
		// 图片点击的回调
		void RegisterPictureClickEventHandler(PictureClickEventHandler handler);
        
		// 图片点击的回调
		void RegisterPictureClickEventHandler(string handler);

		/// <summary>
		/// The path setters return bool, while IsTextureCompalte is a separate bool query; the
		/// Texture overload below returns nothing.
		/// </summary>
		bool SetTexture(string texturePath);
		bool SetTextureImmediate(string texturePath);
		bool IsTextureCompalte();
		void SetTexture(Texture texture);
        
		void MakeUVRect(float PosX, float PoxY, float Inv);
        
		void SetTextureMask(int maskType);

		void SetTextureMaterial(Material material);

        /// <summary>
        /// 用于给UI赋值宽高 fX, fY
        /// </summary>
        /// <param name="fX">Fx.</param>
        /// <param name="fY">Fy.</param>
		void MakeWidget(float fX, float fY);

		#endregion Method
	}
	#endregion
}
