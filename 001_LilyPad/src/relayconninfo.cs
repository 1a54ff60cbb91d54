using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Xml.Serialization;



namespace LilyPad
{
public class relayconninfo
{
public int begport {get;set;}
public string ip {get;set;}
public int num {get;set;}

public relayconninfo()
{
}

public relayconninfo(int begport2,string ip2,int num2)
{
begport = begport2;
ip = ip2;
num = num2;
}

}
}
