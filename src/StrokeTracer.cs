using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The stroke input of the letter-tracing game (platform 6). The current stroke's guide is
/// NumberController.word's child 1, child netCurrent: its pieces, in order, are the points the
/// pointer must pass. A drag has to start on the first point and reach every point in turn; dots
/// (DotPrefab) mark the path under word's child 0/1. Leaving the guide or letting go early rubs
/// the stroke's dots out and the stroke starts again; reaching the last point calls
/// CheckPointDone, which moves the letter on to its next stroke or ends the round.
/// Sits on the letter or on the game's screen, under the NumberController.
/// </summary>
public class StrokeTracer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>How near (screen pixels) the pointer must come to a point to pass it.</summary>
    public float reachDistance = 60f;
    /// <summary>How far (screen pixels) the pointer may stray from the guide.</summary>
    public float leaveDistance = 120f;
    /// <summary>Space (screen pixels) between two dots of the path.</summary>
    public float dotSpacing = 20f;

    private NumberController controller;
    private GameObject tracedWord;
    private int tracedStroke = -1;
    private int nextPoint;
    private bool isTracing;
    private Vector2 lastDot;
    private readonly List<GameObject> dots = new List<GameObject>();

    private NumberController Controller
    {
        get
        {
            if (controller == null)
            {
                controller = GetComponentInParent<NumberController>();
            }
            if (controller == null)
            {
                controller = NumberController.instance;
            }
            return controller;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isTracing = false;
        NumberController game = Controller;
        if (game == null || game.word == null)
        {
            return;
        }

        // A new letter or a new stroke drops what was traced before.
        if (tracedWord != game.word || tracedStroke != game.netCurrent)
        {
            tracedWord = game.word;
            tracedStroke = game.netCurrent;
            dots.Clear();
        }
        RubOut();
        game.boolDragCheck = false;

        List<Vector2> points = GuidePoints(eventData.pressEventCamera);
        if (points.Count == 0)
        {
            return;
        }

        // The stroke is traced from its start only.
        game.checkEnterPointFist = Vector2.Distance(eventData.position, points[0]) <= reachDistance;
        if (!game.checkEnterPointFist)
        {
            return;
        }

        isTracing = true;
        game.enterCollider = true;
        nextPoint = 1;
        DrawDot(eventData.position, eventData.pressEventCamera);
        if (nextPoint >= points.Count)
        {
            StrokeDone();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        NumberController game = Controller;
        if (!isTracing || game == null || game.boolDragCheck)
        {
            return;
        }
        if (game.word != tracedWord || game.netCurrent != tracedStroke)
        {
            isTracing = false;
            return;
        }

        List<Vector2> points = GuidePoints(eventData.pressEventCamera);
        Vector2 pointer = eventData.position;

        // Passes every point the pointer has come near, in order.
        while (nextPoint < points.Count && Vector2.Distance(pointer, points[nextPoint]) <= reachDistance)
        {
            nextPoint++;
        }

        if (nextPoint < points.Count && DistanceToSegment(pointer, points[nextPoint - 1], points[nextPoint]) > leaveDistance)
        {
            // Off the guide: the stroke is rubbed out and this drag draws no more.
            game.enterCollider = false;
            game.boolDragCheck = true;
            isTracing = false;
            RubOut();
            return;
        }

        game.enterCollider = true;
        if (Vector2.Distance(pointer, lastDot) >= dotSpacing)
        {
            DrawDot(pointer, eventData.pressEventCamera);
        }
        if (nextPoint >= points.Count)
        {
            StrokeDone();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isTracing)
        {
            return;
        }

        // Let go before the end: the stroke must be traced again.
        isTracing = false;
        RubOut();
    }

    private void StrokeDone()
    {
        isTracing = false;
        // The finished stroke's dots stay on the letter.
        dots.Clear();
        Controller.pointCheckDone = true;
        Controller.CheckPointDone();
    }

    /// <summary>
    /// The current stroke's points in screen pixels: the pieces of word's child 1, child
    /// netCurrent, or the stroke itself when it has no pieces.
    /// </summary>
    private List<Vector2> GuidePoints(Camera cam)
    {
        var points = new List<Vector2>();
        Transform strokes = Controller.word.transform.GetChild(1);
        if (Controller.netCurrent >= strokes.childCount)
        {
            return points;
        }

        Transform stroke = strokes.GetChild(Controller.netCurrent);
        if (!stroke.gameObject.activeInHierarchy)
        {
            return points;
        }
        if (stroke.childCount == 0)
        {
            points.Add(RectTransformUtility.WorldToScreenPoint(cam, stroke.position));
        }
        foreach (Transform piece in stroke)
        {
            points.Add(RectTransformUtility.WorldToScreenPoint(cam, piece.position));
        }
        return points;
    }

    private void DrawDot(Vector2 screenPoint, Camera cam)
    {
        lastDot = screenPoint;
        Controller.dem++;
        if (Controller.DotPrefab == null)
        {
            return;
        }

        RectTransform lines = (RectTransform)Controller.word.transform.GetChild(0).GetChild(1);
        RectTransformUtility.ScreenPointToWorldPointInRectangle(lines, screenPoint, cam, out Vector3 world);
        GameObject dot = Instantiate(Controller.DotPrefab, lines);
        dot.transform.position = world;
        dot.SetActive(true);
        dots.Add(dot);
    }

    private void RubOut()
    {
        foreach (GameObject dot in dots)
        {
            if (dot != null)
            {
                Destroy(dot);
            }
        }
        dots.Clear();
    }

    private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float t = ab.sqrMagnitude < 1e-6f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
        return Vector2.Distance(p, a + ab * t);
    }
}
