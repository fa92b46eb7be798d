/*
 * A static grab-bag of Unity helpers, mostly extension methods, for curves, cameras, colours,
 * strings, collections, vectors, weighted random picks and frame-driven timers. Most helpers
 * return a new value and leave their input alone, but Swap, Permutations, RemoveLast, UnionWith,
 * AddOrUpdate, InsertProbabilityAndScaleOthers and SetLayerRecursive change what they are given.
 * The random helpers all draw from UnityEngine.Random, so they share its global seed and sequence.
 * The IEnumerator methods do nothing until a MonoBehaviour runs them with StartCoroutine, and they
 * advance once per frame using Unity's Time values. WaitForAnimation builds on WaitForCondition
 * and Delay, and Levenshtein and the vector helpers stand alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


public static class EdUtils {

	/// <summary>
	/// On iPhone the message goes to standard output as well as the Unity log, so it appears in
	/// both places there.
	/// </summary>
	public static void Log(string message) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Console.Out.WriteLine(message);
		}
		Debug.Log(message);
	}
		
	#region AnimationCurve Extensions	
	public static float Duration(this AnimationCurve ac) {
		// Returns the time of the last key, which is the curve's length only when keys start at
		// zero. An empty curve indexes -1 and throws.
		return ac.keys[ac.length-1].time;
	}

	public static AnimationCurve SetKey(this AnimationCurve ac, int keyIndex, float time, float value) {
		// Works on a copy built from the key array, so the caller's curve is never changed and the
		// result must be used.
		AnimationCurve newAC = new AnimationCurve(ac.keys);
		newAC.MoveKey(keyIndex, new Keyframe(time, value));

		return newAC;
	}

	public static AnimationCurve ShiftKey(this AnimationCurve ac, int keyIndex, float timeDelta) {
		AnimationCurve newAC = new AnimationCurve(ac.keys);
		// Only the time moves. Key 1 at (2.0, 5) shifted by 0.5 becomes (2.5, 5).
		newAC.MoveKey(keyIndex, new Keyframe(newAC.keys[keyIndex].time + timeDelta, newAC.keys[keyIndex].value));

		return newAC;
	}
	#endregion

	#region Camera Extensions
	public static bool IsPointOnScreen(this Camera c, Vector3 point) {
		// The Vector2 conversion drops the depth value, so only the x and y viewport coordinates
		// in 0..1 are tested.
		Vector2 viewportPos = c.WorldToViewportPoint(point);

		if (viewportPos.x >= 0 && viewportPos.x <= 1 && viewportPos.y >= 0 && viewportPos.y <= 1)
			return true;

		return false;
	}
	#endregion

	#region Color Extensions
	public static Color SetAlpha(this Color c, float alpha) {
		c.a = alpha;
		return c;
	}

	public static string ToHexString(this Color32 color) {
		// Writes six upper-case hex digits, RRGGBB, with alpha left out. Color32(255,128,0) gives
		// "FF8000", which HexToColor reads back.
		return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
	}
	#endregion

	#region String Extensions
	public static Color HexToColor(this string hex) {
		// Reads the first six characters as RRGGBB and sets alpha to 255. A string shorter than
		// six characters or with non-hex pairs throws.
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		// The Color32 is converted to Color on return, so 255 becomes 1.0.
		return new Color32(r, g, b, 255);
	}
	#endregion

	#region Collection Extensions
	public static T GetRandom<T>(this T[] a) {
		// The int overload of Random.Range excludes its maximum, so indices run 0..Length-1. An
		// empty array throws.
		return a[UnityEngine.Random.Range(0, a.Length)];
	}

	public static T GetRandom<T>(this List<T> a) {
		return a[UnityEngine.Random.Range(0, a.Count)];
	}

	public static int GetRandomIndex<T>(this T[] a) {
		return UnityEngine.Random.Range(0, a.Length);
	}

	public static int GetRandomIndex<T>(this List<T> a) {
		return UnityEngine.Random.Range(0, a.Count);
	}
		
	public static T[][] MakeCopy<T>(this T[][] a) {
		// Both the outer and the inner arrays are new, but the elements are copied as values, so
		// reference-type elements are shared with the source.
		T[][] copied = new T[a.Length][];

		for (int j=0; j<copied.Length; ++j) {
			copied[j] = new T[a[j].Length];
			a[j].CopyTo(copied[j], 0);
		}

		return copied;
	}

	public static T[][] CopyTo<T>(this T[][] a, T[][] b) {
		// The loops follow b's shape, so every row of a must be at least as long as the matching
		// row of b. Returns b so calls can be chained.
		for (int j=0; j<b.Length; ++j) {
			for (int k=0; k<b[j].Length; ++k) {
				b[j][k] = a[j][k];
			}
		}

		return b;
	}
	#endregion

	#region List Extensions
	public static T Last<T>(this List<T> l) {
		return l[l.Count-1];
	}

	public static T Last<T>(this T[] a) {
		return a[a.Length-1];
	}

	public static void RemoveLast<T>(this List<T> l) {
		l.RemoveAt(l.Count-1);
	}

	public static List<T> Shuffled<T>(this List<T> a) {
		List<T> shuffled = new List<T>(a);

		for (int i=0; i<shuffled.Count; ++i) {
			// Each slot is swapped with a slot picked from the whole list, not just the untouched
			// tail. The caller's list is left as it was.
			int swap = UnityEngine.Random.Range(0, shuffled.Count);

			T tmp = shuffled[swap];
			shuffled[swap] = shuffled[i];
			shuffled[i] = tmp;
		}

		return shuffled;
	}

	public static T[] Shuffled<T>(this T[] a) {
		T[] shuffled = new T[a.Length];

		Array.Copy(a, shuffled, a.Length);

		for (int i=0; i<shuffled.Length; ++i) {
			int swap = UnityEngine.Random.Range(0, shuffled.Length);

			T tmp = shuffled[swap];
			shuffled[swap] = shuffled[i];
			shuffled[i] = tmp;
		}

		return shuffled;
	}

	public static void UnionWith<T>(this List<T> range, List<T> newRange) {
		for (int i=0; i<newRange.Count; ++i) {
			// Checks against range after earlier additions, so an item repeated in newRange is
			// added once. Duplicates already in range stay. Cost is about Count×Count.
			if (!range.Contains(newRange[i])) {
				range.Add(newRange[i]);
			}
		}
	}
	#endregion

	#region Array Extensions
	public static void Log<T>(this T[][] a) {
		string log = string.Empty;
		for (int i=0; i<a.Length; ++i) {
			log += '[';
			for (int j=0; j<a[i].Length; ++j) {
				// Each row prints as "[1,2,]" with a trailing comma, one row per line, all in a
				// single log entry.
				log += a[i][j] + ",";
			}
			log += "]\n";
		}

		Debug.Log(log);
	}
	#endregion

	#region Permutations
	public static void Swap<T>(this List<T> l, int pos1, int pos2) {
		T tmp = l[pos2];
		l[pos2] = l[pos1];
		l[pos1] = tmp;
	}

	/// <summary>
	/// Iterative Heap's algorithm. It permutes l in place, records a copy after every swap, and
	/// leaves l in the last order produced.
	/// </summary>
	public static List<List<T>> Permutations<T>(this List<T> l) {
		int n;
		int count = l.Count;
		List<List<T>> permutations = new List<List<T>>();

		// array[n] counts how many swaps have been made at level n. Resetting it to 0 and moving
		// up to n+1 is what walks the permutation tree.
		int[] array = new int[count];
		for (n=0; n<count; ++n) {
			array[n] = 0;
		}

		n = 0;
		while (n < count) {
			if (array[n] < n) {
				// Heap's rule: at even n the first element is swapped with n, and at odd n the
				// element at the current counter is swapped.
				if (n%2 == 0) {
					l.Swap(0, n);
				} else {
					l.Swap(array[n], n);
				}
				permutations.Add(new List<T>(l));
				++array[n];
				// Going back to level 0 after each swap restarts the inner levels. Lists with 0 or
				// 1 items make no swaps and return an empty list.
				n = 0;
			} else {
				array[n]=0;
				++n;
			}
		}

		return permutations;
	}
	#endregion

	#region Bool[] Extensions
	public static bool AllTrue(this bool[] a) {
		// On an empty array AllTrue and AllFalse return true, AnyTrue and AnyFalse return false,
		// and both sums are 0.
		for (int i = 0; i < a.Length; ++i) {
			if (!a[i])
				return false;
		}
		return true;
	}

	public static bool AnyTrue(this bool[] a) {
		for (int i = 0; i < a.Length; ++i) {
			if (a[i])
				return true;
		}
		return false;
	}

	public static int SumTrue(this bool[] a) {
		int sumTrue = 0;
		for (int i = 0; i < a.Length; ++i) {
			if (a[i])
				++sumTrue;
		}
		return sumTrue;
	}

	public static bool AllFalse(this bool[] a) {
		for (int i = 0; i < a.Length; ++i) {
			if (!a[i])
				continue;
			
			return false;
		}
		return true;
	}

	public static bool AnyFalse(this bool[] a) {
		for (int i = 0; i < a.Length; ++i) {
			if (a[i])
				continue;
			
			return true;
		}
		return false;
	}

	public static int SumFalse(this bool[] a) {
		int sumFalse = 0;
		for (int i = 0; i < a.Length; ++i) {
			if (a[i])
				continue;

			++sumFalse;
		}
		return sumFalse;
	}
	#endregion

	#region Dictionary Extensions
	public static void AddOrUpdate<T1,T2>(this Dictionary<T1,T2> d, T1 key, T2 value) {
		// Replaces the value when the key exists and adds it otherwise, so no duplicate-key
		// exception is thrown.
		if (d.ContainsKey(key)) {
			d[key] = value;
		} else {
			d.Add(key, value);
		}
	}
	#endregion

	#region Enum Stuff
	public static T ToEnum<T>(this string s) {
		// Enum.Parse is case-sensitive here and throws for a name that T does not define.
		return (T)Enum.Parse(typeof(T), s);
	}
	#endregion

	#region Float Extensions
	public static float NormToOneRange(this float normalised) {
		// Maps 0..1 to -1..1, for example 0.25 gives -0.5. OneRangeToNorm undoes it, so -0.5 gives
		// 0.25.
		return normalised * 2.0f - 1.0f;
	}
	public static float OneRangeToNorm(this float oneRange) {
		return (oneRange + 1.0f) / 2.0f;
	}
	public static float Sum(this float[] fs) {
		return fs.SumTo(fs.Length);
	}
	public static float SumTo(this float[] fs, int index) {
		float sum = 0;
		// Sums the first min(index, Length) elements. An index of 0 or less gives 0.
		for (int i=0; i<fs.Length && i < index; ++i) {
			sum += fs[i];
		}
		return sum;
	}


	public delegate bool SeriesCondition(float f);
	public static float Product(this float[] fs) {
		return fs.ProductTo(fs.Length);
	}
	/// <summary>
	/// Elements rejected by condition are left out of the product rather than counted as zero. An
	/// empty or fully filtered range returns 1. Product passes no condition.
	/// </summary>
	public static float ProductTo(this float[] fs, int index, SeriesCondition condition = null) {
		float product = 1.0f;
		for (int i=0; i<fs.Length && i < index; ++i) {
			if (condition != null && !condition(fs[i]))
				continue; // skip

			product *= fs[i];
		}
		return product;
	}

	public static float ToRadians(this float f) {
		return (f * Mathf.PI) / 180.0f;
	}

	public static float LerpAs(float a, float b, float v, float minV, float maxV) {
		// Remaps v from minV..maxV to a..b. With a=0, b=10, minV=10, maxV=20: v=15 gives 5, and
		// v=25 gives 10 because Mathf.Lerp clamps t to 0..1.
		return Mathf.Lerp(a, b, (v - minV)/(maxV - minV));
	}

	public static bool Roll(this float f) {
		// True with probability about f. An f of 0 or less is never true, and an f above 1 is
		// always true.
		return UnityEngine.Random.Range(0,1.0f) < f;
	}

	#endregion

	#region GameObject Extensions
	public static void SetLayerRecursive(this GameObject go, int layer) {
	 	go.layer = layer;
		// Goes depth first through the whole child hierarchy, using foreach over the Transform's
		// direct children.
		foreach (Transform child in go.transform) {
			child.gameObject.SetLayerRecursive(layer);
		}
	}

	public static void SetLayerRecursive(this GameObject go, string layerName) {
		go.SetLayerRecursive(LayerMask.NameToLayer(layerName));
	}

	public static bool IsInLayerMask(this int layer, LayerMask mask) {
		// OR-ing in the layer's bit leaves the mask unchanged only if that bit was already set.
		// Mask 0b0101 with layer 2 gives true, and with layer 1 gives false.
		return (int)mask == ((int)mask | (1 << layer));
	}

	public static bool IsVisibleToCamera(this Renderer r, Camera camera) {
		// Tests the eight corners of the world-space bounds box and returns true as soon as any
		// corner lies inside the viewport rectangle.
		return camera.IsPointOnScreen(r.bounds.min) ||
			camera.IsPointOnScreen(new Vector3(r.bounds.min.x, r.bounds.min.y, r.bounds.max.z)) ||
			camera.IsPointOnScreen(new Vector3(r.bounds.min.x, r.bounds.max.y, r.bounds.min.z)) ||
			camera.IsPointOnScreen(new Vector3(r.bounds.max.x, r.bounds.min.y, r.bounds.min.z)) ||
			camera.IsPointOnScreen(new Vector3(r.bounds.min.x, r.bounds.max.y, r.bounds.max.z)) ||
			camera.IsPointOnScreen(new Vector3(r.bounds.max.x, r.bounds.min.y, r.bounds.max.z)) ||
			camera.IsPointOnScreen(new Vector3(r.bounds.max.x, r.bounds.max.y, r.bounds.min.z)) ||
			camera.IsPointOnScreen(r.bounds.max);
	}
	#endregion

	#region String Extensions
	public static int Levenshtein(this string source, string target) {
		// A null or empty input costs the other string's length, so two empty strings give 0.
		if (string.IsNullOrEmpty(source))
		{
			if (string.IsNullOrEmpty(target)) return 0;
			return target.Length;
		}
		if (string.IsNullOrEmpty(target)) return source.Length;

		// The swap makes source the shorter string, so the outer loop runs over the shorter one.
		// The two rows are sized by the longer one.
		if (source.Length > target.Length)
		{
			var temp = target;
			target = source;
			source = temp;
		}

		var m = target.Length;
		var n = source.Length;
		// Only two rows are kept, current and previous, and they alternate. Row 0 starts as 0..m,
		// the cost of building the target prefix from nothing.
		var distance = new int[2, m + 1];
		// Initialize the distance matrix
		for (var j = 1; j <= m; j++) distance[0, j] = j;

		var currentRow = 0;
		for (var i = 1; i <= n; ++i)
		{
			// i&1 picks row 1 for odd i and row 0 for even i. previousRow is the other row, which
			// holds the results for i-1.
			currentRow = i & 1;
			distance[currentRow, 0] = i;
			var previousRow = currentRow ^ 1;
			for (var j = 1; j <= m; j++)
			{
				var cost = (target[j - 1] == source[i - 1] ? 0 : 1);
				// The three options are deletion, insertion and substitution, where cost is 0 on a
				// matching character. For example, "cat" to "cut" gives 1.
				distance[currentRow, j] = Math.Min(Math.Min(
					distance[previousRow, j] + 1,
					distance[currentRow, j - 1] + 1),
					distance[previousRow, j - 1] + cost);
			}
		}
		// currentRow belongs to the last i that was processed, so this cell is the full distance.
		return distance[currentRow, m];
	}

	public static string StripNonNumeric(this string s) {
		List<char> digits = new List<char>();
		for (int i=0; i<s.Length; ++i) {
			// Char.IsDigit accepts any Unicode decimal digit, not only 0-9. "a1-2b3" gives "123".
			if (Char.IsDigit(s[i])) {
				digits.Add(s[i]);
			}
		}
		return new string (digits.ToArray());
	}

	public static string SetChar(this string s, int index, char c) {
		StringBuilder sb = new StringBuilder(s);
		// Strings are immutable, so a new string is built. An index outside 0..Length-1 throws,
		// and so does SetLastChar on an empty string.
		sb[index] = c;
		return sb.ToString();
	}

	public static string SetLastChar(this string s, char c) {
		return s.SetChar(s.Length-1, c);
	}
	#endregion

	#region Matrix4x4 Extensions
	public static Matrix4x4 WorldToMatrix(this Transform t) {
		// lossyScale is the approximate world scale, so a skewed hierarchy cannot be rebuilt
		// exactly from this matrix.
		return Matrix4x4.TRS (t.position, t.rotation, t.lossyScale);
	}

	public static Matrix4x4 LocalToMatrix(this Transform t) {
		return Matrix4x4.TRS (t.localPosition, t.localRotation, t.localScale);
	}
	#endregion

	#region Vector3 Extensions
	public static Vector3 AveragePositions(this Transform[] l) {
		Vector3 average = Vector3.zero;

		for (int i=0; i<l.Length; ++i) {
			average += l[i].position;
		}

		// An empty array divides zero by 0, which gives NaN components.
		return average/l.Length;
	}
	#endregion

	#region Vector2/Vector3 Extensions
	public static Vector3 SetX(this Vector3 v, float x) {
		return new Vector3(x, v.y, v.z);
	}
	public static Vector2 SetX(this Vector2 v, float x) {
		return new Vector2(x, v.y);
	}
	public static Vector3 SetY(this Vector3 v, float y) {
		return new Vector3(v.x, y, v.z);
	}
	public static Vector2 SetY(this Vector2 v, float y) {
		return new Vector2(v.x, y);
	}
	public static Vector3 SetZ(this Vector3 v, float z) {
		return new Vector3(v.x, v.y, z);
	}
	public static Vector3 SetZ(this Vector2 v, float z) {
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 AddX(this Vector3 v, float x) {
		return new Vector3(v.x + x, v.y, v.z);
	}
	public static Vector2 AddX(this Vector2 v, float x) {
		return new Vector2(v.x + x, v.y);
	}
	public static Vector3 AddY(this Vector3 v, float y) {
		return new Vector3(v.x, v.y + y, v.z);
	}

	public static Vector3 AddZ(this Vector3 v, float z) {
		return new Vector3(v.x, v.y, v.z + z);
	}

	public static Vector3 InvertX(this Vector3 v) {
		return new Vector3(-v.x, v.y, v.z);
	}

	public static Vector3 InvertY(this Vector3 v) {
		return new Vector3(v.x, -v.y, v.z);
	}

	public static Vector3 InvertZ(this Vector3 v) {
		return new Vector3(v.x, v.y, -v.z);
	}

	public static Vector3 ClampX(this Vector3 v, float min, float max) {
		return new Vector3(Mathf.Clamp(v.x, min, max), v.y, v.z);
	}

	public static Vector3 ClampZ(this Vector3 v, float min, float max) {
		return new Vector3(v.x, v.y, Mathf.Clamp(v.z, min, max));
	}

	public static Vector3 Vec3(this float f) {
		return new Vector3(f,f,f);
	}

	public static Vector3 ToScreen(this Vector3 v) {
		// Multiplies by the monitor's current resolution, not the window size. ToWorld divides by
		// the same values, so each undoes the other.
		return new Vector3(v.x * Screen.currentResolution.width, v.y * Screen.currentResolution.height, v.z);
	}

	public static Vector3 ToWorld(this Vector3 v) {
		return new Vector3(v.x / Screen.currentResolution.width, v.y / Screen.currentResolution.height, v.z);
	}

	public static Vector3 Scale(this Vector3 v, Vector3 s) {
		return new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
	}

	public static Vector3 Average(this List<Vector3> l) {
		Vector3 avg = Vector3.zero;

		for (int i=0; i<l.Count; ++i) {
			avg += l[i];
		}

		return avg/l.Count;
	}

	public static Vector3 Average(this Vector3[] l) {
		Vector3 avg = Vector3.zero;

		for (int i=0; i<l.Length; ++i) {
			avg += l[i];
		}

		return avg/l.Length;
	}

	public static Vector2 XY(this Vector3 v) {
		return new Vector2(v.x, v.y);
	}

	public static Vector2 PixelToScreenSpace(this Vector2 v) {
		return new Vector2(v.x/Screen.height, v.y/Screen.width);
	}

	public static Vector2 PixelToScreenZeroCenter(this Vector2 v) {
		// Applies the same division as PixelToScreenSpace, then maps each 0..1 component to -1..1.
		return new Vector2((v.x/Screen.height).NormToOneRange(), (v.y/Screen.width).NormToOneRange());
	}
	#endregion

	#region General Extensions
	public static bool EqualsAnyOf<T>(this T t, params T[] possibles) {
		for (int i=0; i<possibles.Length; ++i) {

			// The default comparer handles null for T and uses T's own Equals. With no possibles,
			// the result is false.
			if (EqualityComparer<T>.Default.Equals(t, possibles[i]))
				return true;
		}
		return false;
	}
	#endregion

	#region Easing Functions
	public static float ParabConvex(float x) {
		// Gives 1 at x=0, 0 at x=0.5 and 1 at x=1. ParabConcave is 1 minus this, so it gives 0, 1,
		// 0.
		return Mathf.Pow((2.0f * x) - 1.0f, 2.0f);
	}

	public static float ParabConcave(float x) {
		return -Mathf.Pow((2.0f * x) - 1.0f, 2.0f) + 1.0f;
	}

	#endregion


	#region Coroutines
	public static IEnumerator TimerLoop(float time, Action<float> onRepeat, Action onFinish, bool countDown = false) {
		float totalTime = 0.0f;
		while (true) {
			// Time is added before the check, so the first callback gets a value above 0. On the
			// frame that reaches time, only onFinish runs and onRepeat never receives exactly 1.
			totalTime += Time.deltaTime;
			if (totalTime >= time) {
				if (onFinish != null)
					onFinish();
				break;
			}

			if (onRepeat != null)
				onRepeat(countDown ? 1 - (totalTime / time) : totalTime / time);

			yield return null;
		}
	}
	public static IEnumerator PausableTimerLoop(float time, Action<float> onRepeat, Action onFinish, Func<bool> paused, Func<bool> cancel = null, bool countDown = false) {
		float totalTime = 0.0f;
		// Cancelling exits without calling onFinish. While paused() is true, no time accumulates
		// and no callback runs. paused must be non-null.
		while (cancel == null || !cancel()) {
			if (!paused()) {
				totalTime += Time.deltaTime;
			
				if (totalTime >= time) {
					if (onFinish != null)
						onFinish();
					break;
				}

				if (onRepeat != null)
					onRepeat(countDown ? 1 - (totalTime / time) : totalTime / time);

				yield return null;
			} else {
				yield return null;
			}
		}
	}

	public static IEnumerator PausableTimerLoop(float time, Action<float> onRepeat, Func<bool> paused, Func<bool> cancel = null, bool countDown = false) {
		float totalTime = 0.0f;
		while (cancel == null || !cancel()) {
			if (!paused()) {
				totalTime += Time.deltaTime;

				if (totalTime >= time) {
					// In this overload the final onRepeat call with 1, or 0 when counting down,
					// takes the place of onFinish.
					if (onRepeat != null)
						onRepeat(countDown ? 0 : 1);
					break;
				}

				if (onRepeat != null)
					onRepeat(countDown ? 1 - (totalTime / time) : totalTime / time);

				yield return null;
			} else {
				yield return null;
			}
		}
	}

	public static IEnumerator TimerLoop(float time, Action<float> onRepeat, bool countDown = false) {
		float totalTime = 0.0f;
		while (true) {
			totalTime += Time.deltaTime;
			if (totalTime >= time) {
				if (onRepeat != null)
					onRepeat(countDown ? 0 : 1);
				break;
			}

			if (onRepeat != null)
				onRepeat(countDown ? 1 - (totalTime / time) : totalTime / time);

			yield return null;
		}
	}

	public static IEnumerator TimerLoopIgnoreTimescale(float time, Action<float> onRepeat, bool countDown = false) {
		float startTime = Time.realtimeSinceStartup;
		// realtimeSinceStartup ignores Time.timeScale, so this keeps running while the game is
		// paused with a timeScale of 0. A time of 0 or less skips the loop and only the final call
		// runs.
		while (Time.realtimeSinceStartup < startTime + time) {
			float perc = (Time.realtimeSinceStartup - startTime) / time;
			if (onRepeat != null)
				onRepeat(countDown ? 1 - perc : perc);
			yield return null;
		}

		if (onRepeat != null)
			onRepeat(countDown ? 0 : 1);
	}

	public static IEnumerator TimerLoopIgnoreTimescale(float time, Action<float> onRepeat, Action onFinish, bool countDown = false) {
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < startTime + time) {
			float perc = (Time.realtimeSinceStartup - startTime) / time;

			if (onRepeat != null)
				onRepeat(countDown ? 1 - perc : perc);
			yield return null;
		}

		// Unlike the other realtime overload, the final onRepeat(1) is not sent here. Only
		// onFinish marks the end.
		if (onFinish != null)
			onFinish();
	}

	public static IEnumerator TimerLoopWithCondition(float time, Func<bool> endCondition, Action<float> onRepeat, Action onFinish=null, bool countDown = false, bool finalActionOnCondition = false) {
		float totalTime = 0.0f;
		// endCondition is checked before time is added each frame. When it stops the loop, the
		// final callbacks run only if finalActionOnCondition is set.
		while (!endCondition()) {
			totalTime += Time.deltaTime;

			if (totalTime >= time) {
				if (onRepeat != null)
					onRepeat(countDown ? 0 : 1);
				if (onFinish != null)
					onFinish();
				yield break;
			}

			if (onRepeat != null)
				onRepeat(countDown ? 1 - (totalTime / time) : totalTime / time);

			yield return null;
		}

		if (finalActionOnCondition) {
			if (onRepeat != null)
				onRepeat(countDown ? 0 : 1);
			if (onFinish != null)
				onFinish();
		}
	}

	public static IEnumerator RepeatIntervalTilCondition(float interval, Func<bool> endCondition, Action onRepeat, Action onFinish, bool callOnStart = false) {
		if (callOnStart)
			onRepeat();
		// The first interval starts after the first yield. If callOnStart is set, onRepeat must be
		// non-null.
		float timer = interval;
		while (true) {
			yield return null;

			timer -= Time.deltaTime;

			if (endCondition != null && endCondition()) {
				if (onFinish != null)
					onFinish();
				break;
			} else if (timer <= 0) {
				if (onRepeat != null)
					onRepeat();
				// Adding interval instead of resetting keeps the leftover time. With interval 0.5
				// and 0.3-second frames, the timer goes 0.5, 0.2, -0.1 (fire), 0.4. At most one
				// call runs per frame.
				timer += interval;
			}
		}
	}
	public static IEnumerator RepeatTilCondition(Func<bool> endCondition, Action onRepeat, Action onFinish, bool callOnStart = false, float maxTime=float.PositiveInfinity) {
		float startTime = Time.time;

		if (callOnStart)
			onRepeat();

		yield return null;

		while (true) {
			// maxTime is measured in scaled Time.time from the start. onFinish runs both on
			// timeout and on the condition, so the caller cannot tell which one happened.
			if (endCondition() || ((Time.time - startTime) >= maxTime)) {
				if (onFinish != null)
					onFinish();
				break;
			} else {
				if (onRepeat != null)
					onRepeat();
				yield return null;
			}
		}
	}

	public static IEnumerator WaitForCondition(Func<bool> endCondition, Action onFinish, float maxTime=float.PositiveInfinity) {
		float startTime = Time.time;

		// The condition is first checked one frame after the coroutine starts, not on the starting
		// frame.
		yield return null;

		while (true) {
			if (endCondition() || ((Time.time - startTime) >= maxTime)) {
				if (onFinish != null)
					onFinish();
				break;
			}

			yield return null;
		}
	}

	public static IEnumerator WaitForConditionForDuration(Func<bool> endCondition, float duration, Action onFinish=null, float maxTime=float.PositiveInfinity) {
		float startTime = Time.time;
		float conditionTime = 0.0f;

		bool conditionMet = false;
		while (true) {
			yield return null;

			if ((Time.time - startTime) >= maxTime) {
				if (onFinish != null)
					onFinish();
				break;
			}

			if (endCondition()) {
				conditionTime = Time.time;
				conditionMet = true;

				// The condition must stay true every frame for duration seconds, and a single
				// false frame restarts the wait. maxTime is not checked inside this hold loop.
				while (Time.time - conditionTime < duration) {
					yield return null;

					if (!endCondition()) {
						conditionMet = false;
						break;
					}
				}

				if (conditionMet) {
					if (onFinish != null)
						onFinish();
					break;
				}
			}
		}
	}

	public static IEnumerator WaitForConditionForFrames(Func<bool> endCondition, int frames, Action onFinish=null, float maxTime=float.PositiveInfinity) {
		float startTime = Time.time;

		bool conditionMet = false;
		while (true) {
			yield return null;

			if ((Time.time - startTime) >= maxTime) {
				if (onFinish != null)
					onFinish();
				break;
			}

			if (endCondition()) {
				conditionMet = true;

				int framesLeft = frames;
				// Needs frames more consecutive true frames after the first. With frames=2, true
				// at frame k, k+1 and k+2 finishes at k+2.
				while (framesLeft-- > 0) {
					yield return null;

					if (!endCondition()) {
						conditionMet = false;
						break;
					}
				}

				if (conditionMet) {
					if (onFinish != null)
						onFinish();
					break;
				}
			}
		}
	}

	public static IEnumerator Delay(float delay, Action onFinish) {
		// Two-argument calls such as Delay(x, action) bind to this overload, because C# prefers
		// the candidate with no omitted optional parameters.
		yield return new WaitForSeconds(delay);

		if (onFinish != null)
			onFinish();
	}

	public static IEnumerator Delay(float delay, Action onFinish=null, Func<bool> paused=null, Func<bool> skip=null) {
		float t = delay;
		// The loop runs until t goes below 0, and frames where paused() is true are not counted.
		// skip ends the wait early, but onFinish still runs.
		while (t >= 0.0f && (skip == null || !skip())) {
			yield return null;
			if (paused == null || !paused())
				t -= Time.deltaTime;
		}

		if (onFinish != null)
			onFinish();
	}

	public static IEnumerator NextFrame(Action onNextFrame) {
		yield return null;
		onNextFrame();
	}

	public static IEnumerator LateUpdate(Action onNextFrame) {
		// WaitForEndOfFrame resumes after the frame has been rendered, later than a plain yield
		// null.
		yield return new WaitForEndOfFrame();
		onNextFrame();
	}

	public static IEnumerator WaitForAnimation(Animator anim, MonoBehaviour caller, Action onFinish, string animationName=null, int layer=0) {
		if (animationName != null) {
			// Starting a nested coroutine and yielding it suspends this one until the named state
			// is current on the layer.
			yield return caller.StartCoroutine(WaitForCondition(() => {
				AnimatorStateInfo curInfo = anim.GetCurrentAnimatorStateInfo(layer);

				return curInfo.IsName(animationName);
			}, null));
		} else {
			yield return null;
		}

		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(layer);
		// Subtracts the time already played in the current loop and one frame. A length of 2 s at
		// normalizedTime 1.25 has played 0.5 s, so the wait is 1.5 s minus deltaTime.
		float wait = info.length - ((info.normalizedTime % 1) * info.length) - Time.deltaTime;
		yield return caller.StartCoroutine(Delay(wait, onFinish));
	}

	#endregion


	#region GUI Functions
	/// <summary>
	/// Diagonal in pixels divided by dots per inch, which gives the diagonal in inches.
	/// </summary>
	public static float PhysicalScreenSize { get { return Mathf.Sqrt(Screen.width*Screen.width + Screen.height*Screen.height) / Screen.dpi; }}
	public static Vector2 DpiToResolution(float dpi) {
		float aspect = (float)Screen.width / (float)Screen.height;
		// For a screen of the same diagonal D and aspect a, the width in inches is D·a/√(a²+1). At
		// 4:3 with D=10 and dpi 100, that gives 800×600.
		float newX = dpi * aspect * PhysicalScreenSize / Mathf.Sqrt(aspect*aspect + 1);
		float newY = newX / aspect;
		return new Vector2(newX, newY);
	}
		
	public static float DpiFromResolution(Vector2 resolution, float screenSize) {
		// Diagonal pixels over diagonal inches. 800×600 on a 10-inch screen gives 100.
		return Mathf.Sqrt(resolution.x*resolution.x + resolution.y*resolution.y)/screenSize;
	}
	#endregion

	#region Random Weight Functions
	public static int GetPercentageIndex(this float[] weights, float t) {
		float percent = 0;

		for (int i = 0; i < weights.Length; ++i) {
			percent += weights[i];
			// Returns the first bucket whose running total is above t. Weights {0.2, 0.5, 0.3}
			// with t=0.6 give 1. A t past the total falls back to the last index, and an empty
			// array returns -1.
			if (t < percent) {
				return i;
			}
		}
		return weights.Length - 1;
	}

	public static int GetPercentageIndex(this List<float> weights, float t) {
		return weights.ToArray().GetPercentageIndex(t);
	}

	public static int GetWeightedRandomIndex(this float[] weights) {
		float total = 0;
		float percent = 0;
		
		for (int i = 0; i < weights.Length; ++i) {
			total += weights[i];
		}

		// The weights do not need to sum to 1. With {1, 3}, t in [0,1) picks 0 and t in [1,4]
		// picks 1. The float Range can return total itself, which also lands on the last index.
		float t = UnityEngine.Random.Range(0.0f, total);
			
		for (int i = 0; i < weights.Length; ++i) {
			percent += weights[i];
			if (t < percent) {
				return i;
			}
		}
		return weights.Length-1;
	}

	public static int GetWeightedRandomIndex(this List<float> weights) {
		return weights.ToArray().GetWeightedRandomIndex();
	}
	public static int GetWeightedRandomIndex<T>(this T[] items) where T : IProbabilityItem{
		float total = 0;
		float percent = 0;
		
		for (int i = 0; i < items.Length; ++i) {
			// Each item's PercentageChance acts as its weight, in the same scheme as the float
			// overload.
			total += items[i].PercentageChance;
		}

		float t = UnityEngine.Random.Range(0.0f, total);
			
		for (int i = 0; i < items.Length; ++i) {
			percent += items[i].PercentageChance;
			if (t < percent) {
				return i;
			}
		}
		return items.Length-1;
	}

	public static int GetWeightedRandomIndex<T>(this List<T> items) where T : IProbabilityItem{
		return items.ToArray().GetWeightedRandomIndex<T>();
	}

	public static T GetWeightedRandomItem<T>(this T[] items) where T : IProbabilityItem{
		return items[items.GetWeightedRandomIndex()];
	}

	public static T GetWeightedRandomItem<T>(this List<T> items) where T : IProbabilityItem{
		return items[items.GetWeightedRandomIndex()];
	}

	public static List<int> WeightedShuffledIndicies(this List<float> weights) {
		List<float> weightsCopy = new List<float>(weights);
		List<int> shuffledIndicies = new List<int>();

		for (int i = 0; i < weights.Count; ++i) {
			int index = weightsCopy.GetWeightedRandomIndex();
			shuffledIndicies.Add(index);
			// Zeroing the drawn weight means that index cannot be drawn again while any positive
			// weight remains.
			weightsCopy[index] = 0;
		}

		return shuffledIndicies;
	}

	public static void InsertProbabilityAndScaleOthers(this List<float> weights, int insertionIndex, float newValue) {
		// List<float> has no Sum of its own here, so this uses LINQ's Enumerable.Sum.
		float cmlSum= weights.Sum();

		float modifiedChanceForOthers = 1 - newValue;

		// Scales the existing weights so they sum to 1 - newValue, which makes the list total 1
		// after the insert. {0.5, 0.5} with 0.2 at index 1 becomes {0.4, 0.2, 0.4}.
		float scale = modifiedChanceForOthers / cmlSum;
		for (int i = 0; i < weights.Count; ++i) {
			weights[i] = weights[i] * scale;
		}
		weights.Insert(insertionIndex, newValue);
	}
	#endregion


	#region Misc

	public static string FormatSecondsToTime(this float totalSeconds) {
		// The cast truncates toward zero, so 59.9 seconds formats as 59.
		return FormatSecondsToTime((int)totalSeconds);
	}

	public static string FormatSecondsToTime(this int totalSeconds) {
		TimeSpan t = new TimeSpan(0, 0, totalSeconds);
		// TimeSpan's default format is hh:mm:ss with a day prefix from 24 hours up. 3725 gives
		// "01:02:05" and 90000 gives "1.01:00:00".
		return t.ToString();
	}

	public static string FormatHoursToTime(this float totalhours) {
		TimeSpan t = TimeSpan.FromHours(totalhours);
		// Fractional seconds are dropped. 1.5 hours gives "01:30:00".
		return ((int)t.TotalSeconds).FormatSecondsToTime();
	}

	/// <summary>
	/// Children are visited last to first. With onlyFirst, the search does not go below a matched
	/// child; the recursive calls keep the caller's onlyFirst.
	/// </summary>
	public static void RecursiveDo(Transform trans, Func<Transform, bool> condition, Action<Transform> action, bool onlyFirst=true) {
		for (int i=trans.childCount-1; i>=0; i--) {
			Transform t = trans.GetChild(i);
			// When action is null every child goes to the else branch, so the whole tree is
			// searched and nothing runs.
			if (condition(t) && action != null) {
				action(t);
				if (!onlyFirst) {
					RecursiveDo(t, condition, action, onlyFirst);
				}
			} else {
				RecursiveDo(t, condition,  action, onlyFirst);
			}
		}
	}

	public static void CollectGarbage() {
		for (int i = 0; i < 8; i++) {
			// Each GC.Collect() call forces a blocking collection of all generations.
			GC.Collect();
		}
	}
	#endregion

}
