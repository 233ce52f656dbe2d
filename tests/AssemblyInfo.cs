using Xunit;

// Every test shares DoctorConfig.json in the test folder, the file the program itself reads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
