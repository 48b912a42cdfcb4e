<?xml version="1.0" encoding="utf-8"?>
<!DOCTYPE TS>
<TS version="2.1" language="fr_FR">
<context>
    <name>MainView</name>
    <message><source>LB_MAIN_VIEW</source><translation>DR2D, la course des robots</translation></message>
    <message><source>LB_MAINMENU_OPTIONS</source><translation>Options</translation></message>
    <message><source>LB_MENU_AUTOPLAY</source><translation>Jeu automatique</translation></message>
    <message><source>LB_MENU_AUTOPLAY_TOOLTIP</source><translation>Enchaîner les parties sans intervention</translation></message>
    <message><source>LB_MENU_REPLICATORS</source><translation>Plateaux répliques</translation></message>
    <message><source>LB_MENU_REPLICATORS_TOOLTIP</source><translation>Relayer les positions vers les plateaux répliques</translation></message>
    <message><source>LB_MENU_NEW_REPLAY</source><translation>Nouvel enregistrement</translation></message>
    <message><source>LB_MENU_NEW_LOGS</source><translation>Nouveaux journaux</translation></message>
    <message><source>LB_MENU_SOUNDTRACK</source><translation>Bande son</translation></message>
    <message><source>LB_MENU_CLOSE</source><translation>Quitter</translation></message>
    <message><source>LB_MENU_MAX</source><translation>Agrandir ou restaurer</translation></message>
</context>
<context>
    <name>APropos</name>
    <message><source>LB_ABOUT</source><translation>À propos</translation></message>
    <message><source>LB_CLOSE</source><translation>Fermer</translation></message>
</context>
</TS>
