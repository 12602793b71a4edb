/// <summary>
/// Subclasses load a named source into m_Object and write it back out.
/// </summary>
public abstract class Parser
{
    public object m_Object;
    public abstract bool Import(string strName);
    public abstract void Export(string strName);
    public abstract void Export(string strName, bool flag);
    public abstract void Destroy();
    
    
    
}
