/*
 * Shared enumerations for layout scaling, axis constraints, direction, easing, pivot alignment,
 * GUI style kinds, wrap modes and weapon categories.
 */
using UnityEngine;

public enum AspectType { scaleWithResolution, keepPixelSize, scaleHeight, scaleWidth, scaleHeightOnly, scaleWidthOnly, scaleSmart }

public enum ConstrainAxis { none, xAxis, yAxis, zAxis }

public enum Direction { Left, Right }

public enum EasingType { none, easeIn, easeOut, easeInOut, easeInOutMild }

public enum PivotType { none, fixedAlign, freeAlign }

public enum StyleType { image, button, toggle, textField, textArea, box, label, identifier, texture }

public enum StyleWrap { clamp, repeat }

/// <summary>
/// Type of Weapon.weaponType, splitting weapons into long range, close range and NoHarm.
/// </summary>
public enum WeaponType { LongRange, CloseRange, NoHarm }
