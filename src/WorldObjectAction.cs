/*
 * Runs the scripted actions a world object performs. PerformActions applies an array in order, and
 * PerformAction dispatches each action to the matching WorldObject method. Each action carries its
 * arguments in one string of name="value" pairs, which the GetAttribute helpers read and convert.
 */
using UnityEngine;
using System;

public class WorldObjectAction
{
    public enum ActionType
    {
        None,
        ChangeToStage,
        SetCanBeHarvested,
        Harvest,
        ModifyResource,
        SelectCropToPlant
    }

    [System.Serializable]
    public class ActionInfo
    {
        public ActionType                   m_actionType;
        public string                       m_param;
    }

    public static void PerformActions(WorldObject worldObject, ActionInfo[] actions)
    {
        foreach (ActionInfo action in actions)
        {
            PerformAction(worldObject, action);
        }
    }

    public static void PerformAction(WorldObject worldObject, ActionInfo action)
    {
        // SetCanBeHarvested, None and any other unmatched type do nothing.
        switch (action.m_actionType)
        {
            case ActionType.ChangeToStage:
                worldObject.ChangeToStage(GetAttribute("name", action.m_param));
                break;
            case ActionType.SetCanBeHarvested:
                break;
            case ActionType.Harvest:
                worldObject.HarvestCrop();
                break;
            case ActionType.ModifyResource:
                worldObject.ModifyResource(  WorldObjectResources.GetTypeFromName(GetAttribute("type", action.m_param)),
                                                  GetAttributeFloat("value", action.m_param));
                break;
            case ActionType.SelectCropToPlant:
                worldObject.SelectCropToPlant();
                break;
        }
    }
    
    /// <summary>
    /// Reads the text between the given attribute name's opening quote and the next quote. For
    /// example, with type="water" value="-2.5", asking for "value" yields "-2.5". A missing
    /// attribute or closing quote yields an empty string.
    /// </summary>
    public static string GetAttribute(string attributeName, string attributes)
    {
        String val = attributeName + "=\"";
        int sI = attributes.IndexOf(val);
        if (sI < 0)
        {
            return string.Empty;
        }
        String tail = attributes.Substring(sI + val.Length);
        int eI = tail.IndexOf("\"");
        if (eI < 0)
        {
            return string.Empty;
        }
        String result = tail.Substring(0, eI);
        return result;
    }
    
    public static float GetAttributeFloat(string attributeName, string attributes)
    {
        String value = GetAttribute(attributeName, attributes);
        // A missing attribute gives 0 rather than a conversion error.
        if (value.Length <= 0)
        {
            return 0.0f;
        }
        return Convert.ToSingle(value);
    }
    
    public static bool GetAttributeBoolean(string attributeName, string attributes)
    {
        // Convert.ToBoolean throws a FormatException when the attribute is missing, because the
        // empty result is not a boolean literal.
        return Convert.ToBoolean(GetAttribute(attributeName, attributes));
    }
}
