// The platform stand-in's start: Android would call MainApplication; here the phone starts the app
// and each typed line is a touch of the user's, answered with what the screen shows.
using Analitico.Host;

var phone = new Phone();
Console.WriteLine(Phone.Help);
Console.Write(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try { Console.Write(phone.Do(line)); }
    catch (Exception e) { Console.WriteLine($"?? {e.Message}"); Console.Error.WriteLine(e); }
    Console.WriteLine();
}
