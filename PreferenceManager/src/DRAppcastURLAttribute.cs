/*
 * Assembly-level attribute that carries one appcast URL string, exposed through Appcast and
 * appended after '=' in ToString.
 */
using System;

[System.AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
public sealed class DRAppcastURLAttribute: Attribute
{
    private string m_appcast;
    private Guid instanceGUID;

    public DRAppcastURLAttribute(string appcastURL)
    {
        m_appcast = appcastURL;
        instanceGUID = Guid.NewGuid();
    }

    public string Appcast
    {
        get { return m_appcast; }
        set { m_appcast = value; }
    }

    /// <summary>
    /// A fresh GUID per instance makes each attribute instance count as distinct by TypeId.
    /// </summary>
    public override object TypeId
    {
        get { return instanceGUID; }
    }

    public override sealed string ToString()
    {
        return base.ToString() + "=" + m_appcast;
    }
}
