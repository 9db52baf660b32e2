// Part of the phone stand-in (see Telefono.cs): starts the app against the timing server named by
// CALVITIX_BASE_URL, prints each screen and reads one command a line until quit or the end of input.
using Phone;

var telefono = new Telefono(Environment.GetEnvironmentVariable("CALVITIX_BASE_URL"));
Console.WriteLine(telefono.Schermo);
string comando;
while ((comando = Console.ReadLine()) != null && comando.Trim() != "quit")
{
    if (comando.Trim() == "")
        continue;
    Console.WriteLine("> " + comando.Trim());
    Console.WriteLine(telefono.Esegui(comando));
}
