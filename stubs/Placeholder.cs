namespace FendaVia.Em2s { internal static class Placeholder { } }
