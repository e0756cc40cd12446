/*
 * Registers every creatable type whose name ends in "Service" as a lazily created singleton behind
 * its interfaces, then makes StartViewModel the start view model.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.ViewModels;

public class App : MvxApplication {
    public App()
    {
        CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();

        RegisterAppStart<StartViewModel>();
    }
}
