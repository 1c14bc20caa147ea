/*
 * An empty behaviour; the level's MoveCon object carries it, and it adds nothing of its own.
 */
using UnityEngine;

public class GameMoveCon : MonoBehaviour
{
}
