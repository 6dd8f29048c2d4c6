/*
 * Time-driven mesh effects: texture-coordinate transforms (rotate, scroll, stretch, turbulence),
 * vertex displacement along normals, and vertex colours, each returning a new array and leaving
 * the input untouched. The periodic ones share Eval, which turns a wave shape, base, amplitude,
 * frequency and phase into a scalar at the current Time.time. SetMaterialAlpha separately walks a
 * transform hierarchy to set material alpha.
 */
using System;
using UnityEngine;

[Serializable]
public class FXShader : MonoBehaviour
{
	public static Vector2[] tcRotate(Vector2[] texCoords, float anglesPerSecond)
	{
		Vector2[] result = new Vector2[texCoords.Length];
		// PI / (180 / anglesPerSecond) * time is the angle in radians, e.g. 90 per second at time
		// 1 gives PI/2; zero speed divides to infinity, giving angle 0 and no rotation.
		float cospi = Mathf.Cos(Mathf.PI / (180f / anglesPerSecond) * Time.time);
		float sinpi = Mathf.Sin(Mathf.PI / (180f / anglesPerSecond) * Time.time);
		for (int n = 0; n < result.Length; n++)
		{
			Vector2 t = texCoords[n];
			// Shifting by 0.5 rotates about the texture centre rather than the origin, and the 0.5
			// is added back afterwards.
			t.x -= 0.5f;
			t.y -= 0.5f;
			result[n].x = t.x * cospi + t.y * sinpi + 0.5f;
			result[n].y = t.y * cospi - t.x * sinpi + 0.5f;
		}
		return result;
	}

	public static Vector2[] tcScroll(Vector2[] texCoords, float uScale, float vScale)
	{
		Vector2[] result = new Vector2[texCoords.Length];
		for (int n = 0; n < result.Length; n++)
		{
			Vector2 t = texCoords[n];
			// The offset grows with Time.time without wrapping, so the scroll never resets.
			t.x += Time.time * uScale;
			t.y += Time.time * vScale;
			result[n].x = t.x;
			result[n].y = t.y;
		}
		return result;
	}

	public static Vector2[] tcStretch(Vector2[] texCoords, WaveForm wave, float @base, float amplitude, float frequency, float phase)
	{
		Vector2[] result = new Vector2[texCoords.Length];
		// Scaling by the reciprocal means a larger wave value shrinks coordinates toward the
		// centre, e.g. a value of 2 halves them so the texture looks twice as large.
		float factor = 1 / Eval(wave, @base, amplitude, frequency, phase);
		for (int n = 0; n < result.Length; n++)
		{
			Vector2 t = texCoords[n];
			t.x = (t.x - 0.5f) * factor + 0.5f;
			t.y = (t.y - 0.5f) * factor + 0.5f;
			result[n] = t;
		}
		return result;
	}

	public static Vector2[] tcTurbulence(Vector2[] texCoords, float amplitude, float frequency, float phase)
	{
		Vector2[] result = new Vector2[texCoords.Length];
		float s = (phase + Time.time) * frequency;
		float k = amplitude;
		for (int n = 0; n < result.Length; n++)
		{
			Vector2 t = texCoords[n];
			// Amplitude is used both as the spatial scale inside the sine and as the displacement
			// size, and each axis is offset from its own coordinate.
			t.x += Mathf.Sin((t.x * k + s) * Mathf.PI) * k;
			t.y += Mathf.Sin((t.y * k + s) * Mathf.PI) * k;
			result[n] = t;
		}
		return result;
	}

	public static Vector3[] vertWave(Vector3[] verts, Vector3[] normals, WaveForm wave, float @base, float amplitude, float frequency, float phase, float waveSize)
	{
		Vector3[] result = new Vector3[verts.Length];
		for (int m = 0; m < result.Length; m++)
		{
			Vector3 n = normals[m];
			Vector3 v = verts[m];
			// Summing the position's components shifts the phase per vertex, so neighbouring
			// vertices sit at different points of the wave; normals must be at least as long as
			// verts.
			float curr = (v.x + v.y + v.z) * waveSize;
			float factor = Eval(wave, @base, amplitude, frequency, phase + curr);
			result[m].x = v.x + factor * n.x;
			result[m].y = v.y + factor * n.y;
			result[m].z = v.z + factor * n.z;
		}
		return result;
	}

	public static Vector3 PointOnWave(Vector3 vert, Vector3 normal, WaveForm wave, float @base, float amplitude, float frequency, float phase, float waveSize)
	{
		Vector3 result = default(Vector3);
		float factor = (vert.x + vert.y + vert.z) * waveSize;
		factor = Eval(wave, @base, amplitude, frequency, phase + factor);
		result.x = vert.x + factor * normal.x;
		result.y = vert.y + factor * normal.y;
		result.z = vert.z + factor * normal.z;
		return result;
	}

	public static Color[] rgbGen(Color[] clrs, WaveForm wave, float @base, float amplitude, float frequency, float phase)
	{
		Color[] result = new Color[clrs.Length];
		print(clrs.Length);
		for (int n = 0; n < result.Length; n++)
		{
			// All arguments are the same on each pass, so every colour gets the same value except
			// with the noise wave, which samples anew per element.
			float factor = Eval(wave, @base, amplitude, frequency, phase);
			print(factor);
			result[n].r = factor;
			result[n].g = factor;
			result[n].b = factor;
			result[n].a = factor;
		}
		return result;
	}

	public static float Eval(WaveForm wave, float @base, float amplitude, float frequency, float phase)
	{
		// Only the fractional part is kept, so t runs over [0,1) once per period.
		float t = (Time.time + phase) * frequency;
		float v = 0f;
		t -= Mathf.Floor(t);
		if (wave == WaveForm.sinus)
		{
			v = Mathf.Sin(t * 2 * Mathf.PI);
		}
		else if (wave == WaveForm.triangle)
		{
			if (t < 0.5f)
			{
				// Triangle: t 0 gives -1, 0.25 gives 0, 0.5 gives 1, 0.75 gives 0 again.
				v = 4f * t - 1f;
			}
			else
			{
				v = -4f * t + 3f;
			}
		}
		else if (wave == WaveForm.square)
		{
			if (t < 0.5f)
			{
				v = 1f;
			}
			else
			{
				v = -1f;
			}
		}
		else if (wave == WaveForm.sawtooth)
		{
			// Unlike the other shapes, both sawtooths run over 0 to 1, not -1 to 1.
			v = t;
		}
		else if (wave == WaveForm.inverseSawtooth)
		{
			v = 1f - t;
		}
		else if (wave == WaveForm.noise)
		{
			v = 1 - UnityEngine.Random.value * 2;
		}
		else
		{
			// Any other wave value yields a constant 1, so the result is amplitude + base.
			v = 1f;
		}
		return v * amplitude + @base;
	}

	public static void SetMaterialAlpha(Transform transf, float alpha)
	{
		MeshRenderer rend = (MeshRenderer)transf.GetComponent(typeof(MeshRenderer));
		if (rend)
		{
			Material m = rend.material;
			if (m != null)
			{
				Color c = m.color;
				c.a = alpha;
				m.color = c;
			}
		}
		// Recursion applies the alpha to every descendant, whether or not the parent has a
		// renderer.
		foreach (Transform child in transf)
		{
			SetMaterialAlpha(child, alpha);
		}
	}
}
