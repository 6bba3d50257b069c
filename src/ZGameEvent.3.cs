public class ZGameEvent { }
