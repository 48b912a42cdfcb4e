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
<context>
    <name>PageViewPlay</name>
    <message><source>LB_PLAY_LOAD</source><translation>Charger un jeu</translation></message>
    <message><source>LB_PLAY_ADD_IA</source><translation>Ajouter une IA</translation></message>
    <message><source>LB_PLAY_ADD_REPLAY</source><translation>Ajouter un rejeu</translation></message>
    <message><source>LB_PLAY_START</source><translation>Démarrer</translation></message>
    <message><source>LB_PLAY_PAUSE</source><translation>Pause</translation></message>
    <message><source>LB_PLAY_CONTINUE</source><translation>Continuer</translation></message>
    <message><source>LB_PLAY_STEP</source><translation>Pas à pas</translation></message>
    <message><source>LB_PLAY_STOP</source><translation>Arrêter</translation></message>
    <message><source>LB_PLAY_SETTINGS</source><translation>Réglages</translation></message>
    <message><source>LB_PLAY_COL_ID</source><translation>N°</translation></message>
    <message><source>LB_PLAY_COL_PSEUDO</source><translation>Pseudo</translation></message>
    <message><source>LB_PLAY_COL_KIND</source><translation>Type</translation></message>
    <message><source>LB_PLAY_COL_ENERGY</source><translation>Énergie</translation></message>
    <message><source>LB_PLAY_COL_LAWS</source><translation>Lois</translation></message>
    <message><source>LB_PLAY_COL_STATE</source><translation>État</translation></message>
    <message><source>LB_PLAY_COL_COUNTDOWN</source><translation>Réponse</translation></message>
    <message><source>LB_PLAY_LOAD_FAILED</source><translation>Le jeu n&apos;a pas pu être chargé.</translation></message>
    <message><source>LB_PLAY_PLAYERS_COUNT</source><translation>Il faut entre {0} et {1} joueurs pour démarrer.</translation></message>
    <message><source>LB_PLAY_STEP_IS</source><translation>Étape :</translation></message>
    <message><source>LB_PLAY_SEQUENCE_IS</source><translation>Séquence :</translation></message>
    <message><source>LB_PLAY_ROUND_IS</source><translation>Tour :</translation></message>
    <message><source>LB_PLAY_HUB_IS</source><translation>Hub des joueurs :</translation></message>
    <message><source>LB_PLAY_STANDBY</source><translation>en veille</translation></message>
    <message><source>LB_PLAY_FROZEN</source><translation>gelé</translation></message>
    <message><source>LB_PLAY_UNLINKED</source><translation>déconnecté</translation></message>
    <message><source>LB_PLAY_KIND_IA</source><translation>IA</translation></message>
    <message><source>LB_PLAY_KIND_REPLAY</source><translation>Rejeu</translation></message>
    <message><source>LB_PLAY_KIND_WS</source><translation>Distant</translation></message>
    <message><source>LB_PLAY_PODIUM</source><translation>Classement :</translation></message>
    <message><source>LB_PLAY_LAWS</source><translation>lois</translation></message>
</context>
<context>
    <name>PageViewSettings</name>
    <message><source>LB_SET_NO_GAME</source><translation>Aucun jeu chargé.</translation></message>
    <message><source>LB_SET_MUSIC</source><translation>Musique</translation></message>
    <message><source>LB_SET_EFFECTS</source><translation>Effets sonores</translation></message>
    <message><source>LB_SET_REPLAY</source><translation>Enregistrement des rejeux</translation></message>
    <message><source>LB_SET_REPLICATORS</source><translation>Plateaux répliques</translation></message>
    <message><source>LB_SET_TIMEOUT</source><translation>Délai de réponse des joueurs distants (ms, 0 : celui du hub)</translation></message>
</context>
</TS>
