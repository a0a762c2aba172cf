// Stand-in for the Unity engine: SceneManager over the host's scene table; EventSystems pointer handlers.

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes are resolved by name against the host's scene table and loaded by an engine request.
	/// </summary>
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() =>
			new Scene { buildIndex = Engine.sceneIndex, name = Engine.sceneIndex >= 0 ? Engine.scenes[Engine.sceneIndex].Key : "" };
		public static void LoadScene(string sceneName) => Engine.RequestLoad(Engine.SceneIndex(sceneName));
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(Engine.SceneIndex(sceneName));
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Carries no data here, where Unity's holds position, button and raycast results.
	/// </summary>
	public class PointerEventData { }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
