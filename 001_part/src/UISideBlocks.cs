/*
 * Every member of this UIObject subclass has an empty body, so constructing, updating, drawing or
 * toggling its transitions does nothing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UISideBlocks : UIObject
{
    

    public UISideBlocks()
    // Public Methods 


    {
    }
    
    public virtual void SetTransistionOut()
    {
    }
    
    public virtual void SetTransistionIn()
    {
    }
    
    public  override void Update(UIInputData uiInput)
    {
    }
    
    public virtual void OnDestroy()
    {
    }
    
    public override void Draw(int uiSmallWindowWidth, UIStage currentUIStage)
    {
    }
}
