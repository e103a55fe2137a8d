#if UNITY_EDITOR

using UnityEngine;
using UnityEditor;

using System;
using System.IO;

using Object = UnityEngine.Object;
using Path = System.IO.Path;
using Date = System.DateTime;

#if NGUI
using NGUI_Label = UILabel;
using NGUI_Sprite = UISprite;
using NGUI_Texture = UITexture;
#endif

#endif

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class LocalizationEditor : MonoBehaviour
{
}
