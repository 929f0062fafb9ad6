using Xunit;

// CALLAZA_Mng_FM a tlaciaren su zdielany stav: testy bezia jeden po druhom.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
