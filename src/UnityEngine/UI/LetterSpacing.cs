using System.Collections.Generic;
using UnityEngine;

using System;

namespace UnityEngine.UI
{
	/// <summary>
	/// Moves each letter quad of a sibling Text to the right by a fixed step, shifting each line
	/// back so that its alignment is kept.
	/// </summary>
	[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
	public class LetterSpacing : BaseVertexEffect
	{
		[SerializeField]
		private float m_spacing = 0f;

		protected LetterSpacing()
		{}
		
		public float spacing
		{
			get { return m_spacing; }
			set
			{
				// Vertices are marked dirty only when the value really changes.
				if (m_spacing == value) return;
				m_spacing = value;
				if (graphic != null) graphic.SetVerticesDirty();
			}
		}

		public override void ModifyVertices(List<UIVertex> verts)
		{
			if (!IsActive())
				return;

			Text t = GetComponent<Text>();
			if(t == null)
			{
				Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}

			string[] strings = t.text.Split('\n');

			Vector3 letterOffset; 
			// Spacing is relative to the font size, so spacing 10 at font size 20 gives 2 units
			// per letter.
			float distance = spacing * t.fontSize / 100.0f;
			float alignmentFactor = 0.0f;
			int glyphIdx = 0;
			
			switch(t.alignment)
			{
			case TextAnchor.LowerLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.UpperLeft:
				alignmentFactor = 0.0f;
				break;
				
			case TextAnchor.LowerCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.UpperCenter:
				alignmentFactor = 0.5f;
				break;
				
			case TextAnchor.LowerRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.UpperRight:
				alignmentFactor = 1.0f;
				break;
			}

			for(int si = 0; si < strings.Length; ++si)
			{
				string s = strings[si];
				// For a centred five-letter line with distance 2, this is 4 * 2 * 0.5 = 4, so the
				// letters move by -4, -2, 0, 2 and 4.
				float lineOffset = ( s.Length - 1 ) * distance * alignmentFactor;

				for(int i = 0; i < s.Length; ++i)
				{
					// Each glyph uses four vertices in a row, so glyph n starts at vertex 4n.
					int idx0 = glyphIdx * 4;
					int idx1 = glyphIdx * 4 + 1;
					int idx2 = glyphIdx * 4 + 2;
					int idx3 = glyphIdx * 4 + 3;

					if (idx3 > verts.Count - 1) return;
					
					UIVertex v0 = verts[idx0],
					v1 = verts[idx1],
					v2 = verts[idx2],
					v3 = verts[idx3];

					letterOffset = Vector3.right * ( distance * i - lineOffset );

					v0.position += letterOffset;
					v1.position += letterOffset;
					v2.position += letterOffset;
					v3.position += letterOffset;

					verts[idx0] = v0;
					verts[idx1] = v1;
					verts[idx2] = v2;
					verts[idx3] = v3;
					
					++glyphIdx;
				}

				// One more quad is skipped after each line, for the newline character that Split
				// removed.
				++glyphIdx;
			}
		}
	}
}
